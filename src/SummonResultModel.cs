/*
 * Holds the units and jewel effects from a summon, plus two counters keyed by string.
 */
using UnityEngine;

public class SummonResultModel : ScriptableObject
{
	/// <summary>
	/// Created empty with the object, so counts can be added without a null check. Unity does not
	/// serialize Dictionary fields, so these counts are not saved with the asset.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, int> detailButtonClickedCount = new System.Collections.Generic.Dictionary<string, int>();
	public JewelShineModel[] jewelShine;
	public bool premiumEffect;
	public System.Collections.Generic.Dictionary<string, int> richAnimLookedCount = new System.Collections.Generic.Dictionary<string, int>();
	public UnitMstModel[] summonResultUnitList;
}
