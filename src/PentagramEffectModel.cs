using UnityEngine;

/// <summary>
/// ペンタグラム効果
/// </summary>
public class PentagramEffectModel : ScriptableObject
{
    /// <summary>
    /// リーダーユニットの属性
    /// </summary>
    public int leaderUnitAttribute;

    /// <summary>
    /// 獲得した属性の経験値
    /// </summary>
    public int gainAttributeExp;

    /// <summary>
    /// 属性レベルアップフラグ
    /// </summary>
    public bool attributeLevelUp;

    /// <summary>
    /// 獲得AP
    /// </summary>
    public int gainAp;

    /// <summary>
    /// Together with beforeAttributeNextExp, these describe the state before the battle.
    /// </summary>
    public int beforeAttributeLevel;
    /// <summary>
    /// Experience before the battle.
    /// </summary>
    public int beforeAttributeExp;

    /// <summary>
    /// 戦闘前
    /// </summary>
    public int beforeAttributeNextExp;

    /// <summary>
    /// ペンタグラム属性パラメータ
    /// </summary>
    public PentagramAttributeModel[] pentagramAttribute;
}
