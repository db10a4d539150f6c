using UnityEngine;

public class UnitSellInfoModel : ScriptableObject
{
	public SellPriceModel price;
	public int unitDataId;
}
