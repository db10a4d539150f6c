using UnityEngine;

/// <summary>
/// 戦闘結果
/// </summary>
public class BattleResultShowModel : ScriptableObject
{
    /// <summary>
    /// 最終
    /// </summary>
    public string lastAttackEnemyTip;

    /// <summary>
    /// 最終
    /// </summary>
    public string lastAttackEnemyName;
}
