/*
 * Wraps the sell price result returned for a unit sale.
 */
using UnityEngine;

public class UnitSellResultModel : ScriptableObject
{
	public SellPriceModel sellResult;
}
