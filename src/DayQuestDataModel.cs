/*
 * One day quest: its id, name, comment, type and end date, its reward kind, its difficulty levels
 * and a clear-completion reward.
 */
using UnityEngine;

public class DayQuestDataModel : ScriptableObject
{
	public RewardItemEffectModel clearCompReward;
	public string dayQuestComment;
	public int dayQuestId;
	public string dayQuestName;
	public int dayQuestType;
	public DayQuestDifficultyModel[] difficulties;
	public string endDate;
	public int rewardKind;
}
