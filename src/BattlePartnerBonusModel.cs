/*
 * Data asset with a battle count, gacha and strengthen points and a processed flag.
 */
using UnityEngine;

public class BattlePartnerBonusModel : ScriptableObject
{
	public int battleCount;
	public int gachaPoint;
	public bool processed;
	public int strengthenPoint;
}
