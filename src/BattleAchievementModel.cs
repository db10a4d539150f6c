using UnityEngine;

/// <summary>
/// 戦闘演出
/// </summary>
public class BattleAchievementModel : ScriptableObject
{
	/// <summary>
	/// Master row for an in-battle achievement.
	/// </summary>
	public int battleAchievementMstId;
	/// <summary>
	/// Matches one of the ACHIVEMENT_ID constants below.
	/// </summary>
	public int achievementType;
	public int achievementTarget;
	public int rewardType;
	public int rewardId;
	public string shortMessage;

	/// <summary>
	/// Message text, kept alongside shortMessage.
	/// </summary>
	public string ssMessage;
	
	/// <summary>
	/// コンボ達成
	/// </summary>
	public static readonly int ACHIVEMENT_ID_COMBO = 1;
	
	/// <summary>
	/// ダメージ達成
	/// </summary>
	public static readonly int ACHIVEMENT_ID_DAMAGE = 2;
	
	/// <summary>
	/// Boss出現
	/// </summary>
	public static readonly int ACHIVEMENT_ID_BOSS = 3;

	/// <summary>
	/// Set on the client during battle; it is not among the rows sent back.
	/// </summary>
	public bool achieved;
}
