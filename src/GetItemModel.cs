using UnityEngine;

/// <summary>
/// ドロップ＆スキルアイテム
/// </summary>
public class GetItemModel : ScriptableObject
{
    /// <summary>
    /// Matches the drop row layout of DropItemModel, without dropRate.
    /// </summary>
    public int dropItemMstId;
    //種別 1：経験値 2：アイテム
    public int itemType;
    //itemTypeで判定
    //1：経験値 0
    //2：アイテム
    public int itemId;
    /// <summary>
    /// The image used for the drop.
    /// </summary>
    public string unitImg;
}
