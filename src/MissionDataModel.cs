/*
 * One mission with its condition, master record and list of rewards.
 */
using UnityEngine;

public class MissionDataModel : ScriptableObject
{
	public MissionConditionModel condition;
	public MissionMstModel missionMst;
	public MissionRewardModel[] rewardList;
}
