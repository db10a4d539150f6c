using UnityEngine;

/// <summary>
/// 一覧
/// </summary>
public class FriendDistanceModel : ScriptableObject
{
    /// <summary>
    /// ユーザーID
    /// </summary>
    public int uid;

    /// <summary>
    /// 移動回数
    /// </summary>
    public int distance;

    /// <summary>
    /// フレンド追加順位
    /// </summary>
    public int ranking;

    /// <summary>
    /// ユーザー名
    /// </summary>
    public string userName;

    /// <summary>
    /// ユニットデータID
    /// </summary>
    public int unitDataId;

    /// <summary>
    /// ユニット管理ID
    /// </summary>
    public int unitMstId;

    /// <summary>
    /// ユニットレベル 要確認
    /// </summary>
    public int unitLevel;

    /// <summary>
    /// ユニット名 要確認
    /// </summary>
    public string unitName;

    /// <summary>
    /// ユニット画像
    /// </summary>
    public string unitImg;

    /// <summary>
    /// ユニット属性
    /// </summary>
    public int attribute;

    /// <summary>
    /// ユニット稀少度
    /// </summary>
    public int rarity;

    /// <summary>
    /// ユニット進化値
    /// </summary>
    public int evolutionLevel;
    
    /// <summary>
    /// バトルタイプ
    /// </summary>
    public int battleType;

}
