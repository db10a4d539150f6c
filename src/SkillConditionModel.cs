using UnityEngine;

/// <summary>
/// 発動条件情報
/// </summary>
public class SkillConditionModel : ScriptableObject
{
    /// <summary>
    /// 判定秒以内
    /// </summary>
    public int evaluateTerm;

    /// <summary>
    /// 発動対象
    /// </summary>
    public int obj;

    /// <summary>
    /// 判定対象プロパティ
    /// </summary>
    public int property;

    /// <summary>
    /// 判定値
    /// </summary>
    public string compareValue;

    /// <summary>
    /// 固定値や初期値からの変動率による判定。変動率:-1，固定値:1，指定無し:0
    /// </summary>
    public int compareHow;

    /// <summary>
    /// 判定の比較方法。0:以上の比較、1:以下の比較
    /// </summary>
    public int type;
}
