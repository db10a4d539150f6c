using UnityEngine;

/// <summary>
/// ペンタグラム属性パラメータ
/// </summary>
public class PentagramAttributeModel : ScriptableObject
{
    /// <summary>
    /// 属性
    /// </summary>
    public int attribute;

    /// <summary>
    /// 属性レベル
    /// </summary>
    public int attributeLevel;

    /// <summary>
    /// 属性の経験値
    /// </summary>
    public int attributeExp;

    /// <summary>
    /// 属性の次レベルまでの到達経験値
    /// </summary>
    public int attributeNextExp;            
}
