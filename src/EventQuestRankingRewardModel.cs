/*
 * Serialized reward entry with item id and type, percentage, quantity, image and name.
 */
using UnityEngine;

public class EventQuestRankingRewardModel : ScriptableObject
{
	public int itemId;
	public int itemType;
	public int percentage;
	public int quantity;
	public string unitImg;
	public string name;
}
