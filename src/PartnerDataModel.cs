/*
 * Partner entry with user data, leader unit, friend flag and a point value.
 */
using UnityEngine;

public class PartnerDataModel : ScriptableObject
{
	public bool isFriend;
	public PartyUnitModel leaderUnit;
	public int takeBattleGachaPoint;
	public UserDataModel userData;
}
