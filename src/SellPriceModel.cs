using UnityEngine;

/// <summary>
/// Medal, gold and growth points: what selling a unit gives, or what a limit break costs.
/// </summary>
public class SellPriceModel : ScriptableObject
{
	public int medal;
	public int unitGrowthPoint;
	public int virtualMoney;
}
