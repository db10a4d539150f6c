/*
 * One drop item with item id, item type and unit image name.
 */
using UnityEngine;

public class MassDropItemModel : ScriptableObject
{
	public int itemId;
	public int itemType;
	public string unitImg;
}
