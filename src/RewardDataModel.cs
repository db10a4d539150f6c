/*
 * One reward with drop item master id, item id and type, and unit image.
 */
using UnityEngine;

public class RewardDataModel : ScriptableObject
{
	public int dropItemMstId;
	public int itemId;
	public int itemType;
	public string unitImg;
}
