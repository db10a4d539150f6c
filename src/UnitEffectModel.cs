/*
 * Holds a unit's level and exp before a gain, the exp gained and its boost, and the unit's level
 * limits.
 */
using UnityEngine;

public class UnitEffectModel : ScriptableObject
{
	public int beforeExp;
	public int beforeExpRaw;
	public int beforeLevel;
	public bool isPartnerUnit;
	public int unitDataId;
	public int unitGainExp;
	public int unitGainExpBoost;
	public int unitLevel;
	public int unitLevelMax;
	public int unitLevelRank;
	public int unitMstId;
}
