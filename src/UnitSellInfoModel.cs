using UnityEngine;

/// <summary>
/// Sale data of a unit master: the price and the owned unit it belongs to (0 once sold).
/// </summary>
public class UnitSellInfoModel : ScriptableObject
{
	public SellPriceModel price;
	public int unitDataId;
}
