using UnityEngine;

public class SellPriceModel : ScriptableObject
{
	public int medal;
	public int unitGrowthPoint;
	public int virtualMoney;
}
