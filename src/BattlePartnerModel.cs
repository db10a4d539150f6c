/*
 * One battle partner: friend flag, battle gacha points earned, the partner's user data and leader
 * unit.
 */
using UnityEngine;

public class BattlePartnerModel : ScriptableObject
{
    /// <summary>
    /// is friend
    /// </summary>
    public bool isFriend;

    public int takeBattleGachaPoint;

    public UserDataModel userData;

    public PartyUnitModel leaderUnit;
}
