/*
 * Pairs a user's data with a leader unit and an isDisable flag.
 */
using UnityEngine;

public class FriendDataModel : ScriptableObject
{
	public bool isDisable;
	public UnitSimpleModel leaderUnitData;
	public UserDataModel userData;
}
