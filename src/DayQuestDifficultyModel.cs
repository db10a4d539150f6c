/*
 * One difficulty of a day quest, with enemy level, stamina cost, rank, and obtainable and obtained
 * rewards. status takes one of the three constants below.
 */
using UnityEngine;

public class DayQuestDifficultyModel : ScriptableObject
{
	public int dayQuestDifficulty;
	public int enemyLevel;
	public RewardDataModel[] obtainableItem;
	public RewardDataModel[] obtainedItem;
	public string rank;
	public int status;
	public int useStamina;

	public const int STATUS_NOT_CLEARED = 0;
	public const int STATUS_CLEARED = 1;
	public const int STATUS_RESET = 2;
}
