using UnityEngine;

/// <summary>
/// ユーザー情報
/// </summary>
public class PlayerEffectModel : ScriptableObject
{
    /// <summary>
    /// ユーザーレベル
    /// </summary>
    public int level;

    /// <summary>
    /// スタミナ上限値
    /// </summary>
    public int staminaMax;

    /// <summary>
    /// デッキコスト
    /// </summary>
    public int deckCost;

    /// <summary>
    /// 最大フレンド数
    /// </summary>
    public int maxFriend;

    /// <summary>
    /// AP 
    /// </summary>
    public int ap;

    /// <summary>
    /// スタミナ 
    /// </summary>
    public int stamina;

    /// <summary>
    /// 経験値（次のレベルまで必要な経験値） 
    /// </summary>
    public int exp;

    /// <summary>
    /// 次のレベル直までの経験値
    /// </summary>
    public int nextExp;   
}
