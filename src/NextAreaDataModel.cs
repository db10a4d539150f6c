using UnityEngine;

/// <summary>
/// One road from an area to a next area.
/// </summary>
public class NextAreaDataModel : ScriptableObject
{
    /// <summary>
    /// エリアID
    /// </summary>
    public int areaId;

    /// <summary>
    /// 道表示の有無 0:道を表示しない 1:道を別エリアIDを取得する
    /// </summary>
    public int showRoadImg;

    /// <summary>
    /// 解放フラグ
    /// </summary>
    public int roadOpenFlag;

    /// <summary>
    /// The masses along this road, from the source area toward areaId.
    /// </summary>
    public AreaMassDataModel[] areaMass;
}
