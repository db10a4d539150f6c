using UnityEngine;

public class LimitBreakInfoModel : ScriptableObject
{
	public UnitSimpleModel afterUnitDetail;
	public UnitSimpleModel beforeUnitDetail;
	public SellPriceModel price;
}
