/*
 * One quest's data: area, name and background, limit, state and type enums, play counts and limit,
 * steps with ongoing and total step, remaining times and a clear reward.
 */
using UnityEngine;

public class QuestDataModel : ScriptableObject
{
	public int areaId;
	public string areaName;
	public string bgName;
	public bool canPlay;
	public RewardItemEffectModel clearCompReward;
	public EquestLimitType eQuestLimitType;
	public EquestState eQuestState;
	public EquestType eQuestType;
	public float floatTime;
	public bool isLastDay;
	public int ongoingStep;
	public int playLimit;
	public int questId;
	public string questName;
	public string remainingEndTime;
	public string remainingStartTime;
	public QuestStepDataModel[] steps;
	public int todayPlayTime;
	public int totalStep;
	public string unitImg;
}
