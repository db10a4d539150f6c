using UnityEngine;

/// <summary>
/// オプショナルエネミー
/// </summary>
public class OptionalEmenyStatus : ScriptableObject
{
    /// <summary>
    /// エネミーマスターID
    /// </summary>
    public int enemyMstId;

    /// <summary>
    /// 獲得経験値
    /// </summary>
    public int exp;

    /// <summary>
    /// オプショナルエネミー討伐フラグ
    /// </summary>
    public bool defeatOptionalEnemy;
}
