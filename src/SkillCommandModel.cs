using UnityEngine;

/// <summary>
/// スキルコマンド
/// </summary>
public class SkillCommandModel : ScriptableObject
{
    
    /// <summary>
    /// 条件リスト
    /// </summary>
    public SkillConditionModel[] conditionList;

    /// <summary>
    /// 発動する効果リスト
    /// </summary>
    public SkillEffectModel[] effectList;
}
