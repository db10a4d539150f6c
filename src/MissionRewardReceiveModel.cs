/*
 * A list of received rewards plus complete, level up and lump get flags.
 */
using UnityEngine;

public class MissionRewardReceiveModel : ScriptableObject
{
	public bool isComplete;
	public bool isLevelUp;
	public bool isLumpGet;
	public MissionRewardModel[] missionRewardReceivedList;
}
