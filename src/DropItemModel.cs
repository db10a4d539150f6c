using UnityEngine;

/// <summary>
/// 敵のドロップアイテム
/// </summary>
public class DropItemModel : ScriptableObject
{
    /// <summary>
    /// Master id of the drop row.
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
    //ドロップ確率
    //万分率なので/10000で計算された値になる
    public int dropRate;
}
