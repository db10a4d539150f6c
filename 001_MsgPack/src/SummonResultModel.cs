using UnityEngine;

public class SummonResultModel : ScriptableObject
{
	public System.Collections.Generic.Dictionary<string, int> detailButtonClickedCount;
	public JewelShineModel[] jewelShine;
	public bool premiumEffect;
	public System.Collections.Generic.Dictionary<string, int> richAnimLookedCount;
	public UnitMstModel[] summonResultUnitList;
}
