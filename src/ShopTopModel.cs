/*
 * Shop top data: enable flag, message, products, view list, stamina values, stone count and unit
 * cap.
 */
using UnityEngine;

public class ShopTopModel : ScriptableObject
{
	public int maxUnit;
	public string message;
	public ProductListModel[] productList;
	public bool shopEnable;
	public ShopViewListModel[] shopViewList;
	public int stamina;
	public int staminaMax;
	public int summonStoneNum;
}
