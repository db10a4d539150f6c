using UnityEngine;

/// <summary>
/// The mass type constants below give the values massType takes.
/// </summary>
public class AreaMassDataModel : ScriptableObject
{
    /// <summary>
    /// バトルマス
    /// </summary>
    public const int massTypeBattle = 1;
    /// <summary>
    /// クエストマス
    /// </summary>
    public const int massTypeEvent = 2;


    /// <summary>
    /// マスID
    /// </summary>
    public int massId;

    /// <summary>
    /// 元のエリアIDを含む情報(このマスの移動元想定)
    /// </summary>
    public int fromAreaId;

    /// <summary>
    /// 移動先のエリアIDを含む情報
    /// </summary>
    public int nextAreaId;

    /// <summary>
    /// 進入判定
    /// </summary>
    public int massOrderId;

    /// <summary>
    /// 道表示 種別（1：バトルマス/2：クエストマス）
    /// </summary>
    public int massType;

    /// <summary>
    /// エリア解放状態(false:未解放 true:解放済)
    /// </summary>
    public int massStatus;

    /// <summary>
    /// マスのX座標
    /// </summary>
    public int massX;

    /// <summary>
    /// マスのY座標
    /// </summary>
    public int massY;
}
