/*
 * One shop product: string product id, price, point, purchase limit, release end date, display
 * fields and point items.
 */
using UnityEngine;

public class ProductListModel : ScriptableObject
{
	public int backgroundType;
	public string img;
	public MarketPointItemListModel[] marketPointItemList;
	public string outline;
	public int point;
	public int price;
	public string productId;
	public int purchaseLimit;
	public string releaseEndDate;
	public int ribbonType;
	public string title;
}
