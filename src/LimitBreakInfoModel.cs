using UnityEngine;

/// <summary>
/// A unit before and after a limit break, and its price.
/// </summary>
public class LimitBreakInfoModel : ScriptableObject
{
	public UnitSimpleModel afterUnitDetail;
	public UnitSimpleModel beforeUnitDetail;
	public SellPriceModel price;
}
