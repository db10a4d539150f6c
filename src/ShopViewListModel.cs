/*
 * One shop view entry with id, type, name, image, and current and max counts.
 */
using UnityEngine;

public class ShopViewListModel : ScriptableObject
{
	public int id;
	public string img;
	public int maxNum;
	public int num;
	public int type;
	public string name;
}
