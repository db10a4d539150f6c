/*
 * One point item with icon, counts num, nowNum and maxNum, object id and type id.
 */
using UnityEngine;

public class MarketPointItemListModel : ScriptableObject
{
	public string icon;
	public int maxNum;
	public int nowNum;
	public int num;
	public int objectId;
	public int typeId;
}
