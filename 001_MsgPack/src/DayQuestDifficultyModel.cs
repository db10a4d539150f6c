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
}
