/*
 * Links a mass id to a reward id, reward type and image.
 */
using UnityEngine;

public class MassRewardModel : ScriptableObject
{
	public int massId;
	public int rewardId;
	public int rewardType;
	public string unitImg;
}
