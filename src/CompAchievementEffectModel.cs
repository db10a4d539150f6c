/*
 * Achievement entry used by BattleEffectModel.compAchievementEffect; it mirrors
 * BattleAchievementSendModel's id and capture time, plus type, target and reward.
 */
using UnityEngine;

/// <summary>
/// 戦闘演出課題
/// </summary>
public class CompAchievementEffectModel : ScriptableObject
{
	public string captureTime;
	public int achievementId;
	public int achievementType;
	public int achievementTarget;
	public int rewardType;
	public int rewardId;
}
