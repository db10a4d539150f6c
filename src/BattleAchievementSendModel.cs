/*
 * Record of one achievement id and its capture time string; BattleResultModel.compAchievement
 * holds an array of these.
 */
using UnityEngine;

/// <summary>
/// 戦闘演出達成状態
/// </summary>
public class BattleAchievementSendModel : ScriptableObject
{
	public string capture_time;
	public int achievement_id;
}
