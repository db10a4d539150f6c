using UnityEngine;

public class PartyModel : ScriptableObject
{
	public int leaderChanged;
	public int partyChanged;
	public int partyDataId;
	public string partyName;
	public PartyUnitModel[] partyUnit;
	public int saveBattle;
}
