/*
 * Holds a party data id and the units placed in that party.
 */
using UnityEngine;

public class JointPartyModel : ScriptableObject
{
	public int partyDataId;
	public PartyUnitModel[] partyUnit;
}
