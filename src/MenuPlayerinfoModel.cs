/*
 * Player info for the menu: user and leader unit, attribute details, best records, creation date
 * and exp needed for the next level.
 */
using UnityEngine;

public class MenuPlayerinfoModel : ScriptableObject
{
	public int expNeededNext;
	public UnitSimpleModel leaderUnitData;
	public int maxCombo;
	public int maxDamage;
	public bool otherPlayerInfo;
	public UserAttributeDetailModel[] userAttributeData;
	public string userCreateDate;
	public UserDataModel userData;
}
