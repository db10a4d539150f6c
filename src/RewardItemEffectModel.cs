using UnityEngine;

/// <summary>
/// オープニングのスキル
/// </summary>
public class RewardItemEffectModel : ScriptableObject
{
    /// <summary>
    /// アイテムマスターID
    /// </summary>
    public int dropItemMstId;

    /// <summary>
    /// 0: 経験値 1: アイテム
    /// </summary>
    public int itemType;

    /// <summary>
    /// アイテム（上記itemTypeに紐づくID）
    /// </summary>
    public int itemId;

    /// <summary>
    /// ユニット画像アドレス
    /// </summary>
    public string unitImg;

    /// <summary>
    /// アイテム名
    /// </summary>
    public string name;
}
