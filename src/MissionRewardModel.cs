/*
 * One mission reward with data id, reward type, count, image and item name.
 */
using UnityEngine;

public class MissionRewardModel : ScriptableObject
{
	public int dataId;
	public string img;
	public string itemName;
	public int num;
	public int rewardType;
}
