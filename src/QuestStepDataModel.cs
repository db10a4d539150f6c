/*
 * One quest step: id, difficulty, stamina, rank, status, boss info, and obtainable and obtained
 * items.
 */
using UnityEngine;

public class QuestStepDataModel : ScriptableObject
{
	public BossInfoModel bossInfo;
	public int difficulty;
	public RewardDataModel[] obtainableItem;
	public RewardDataModel[] obtainedItem;
	public int questStepId;
	public string stepRank;
	public int stepStatus;
	public int useStamina;
}
