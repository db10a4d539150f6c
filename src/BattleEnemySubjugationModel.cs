using UnityEngine;

/// <summary>
/// 複数討伐戦闘の敵に関するモデル
/// </summary>
public class BattleEnemySubjugationModel : ScriptableObject
{
    /// <summary>
    /// 敵マスターID
    /// </summary>
    public int enemyId;

    /// <summary>
    /// 討伐数
    /// </summary>
    public int subjugationCount;
}
