using UnityEngine;


/// <summary>
/// エリア
/// </summary>
public class AreaMapDataModel : ScriptableObject
{
    /// <summary>
    /// エリアID
    /// </summary>
    public int areaId;

    /// <summary>
    /// エリア名
    /// </summary>
    public string areaName;

    /// <summary>
    /// エリア説明
    /// </summary>
    public string areaText;

    /// <summary>
    /// エリア都市イメージ
    /// </summary>
    public string cityIcon;

    /// <summary>
    /// フィールドID
    /// </summary>
    public int fieldId;

    /// <summary>
    /// エリアのあるワールドId
    /// </summary>
    public int worldId;

    /// <summary>
    /// 小マップ上でのX座標
    /// </summary>
    public int mapX;

    /// <summary>
    /// 小マップ上でのY座標
    /// </summary>
    public int mapY;

    /// <summary>
    /// アイコン名
    /// </summary>
    public string iconName;

    /// <summary>
    /// 小マップ上での幅
    /// </summary>
    public int mapWidth;

    /// <summary>
    /// 小マップ上での高さ
    /// </summary>
    public int mapHeight;

    /// <summary>
    /// 次のエリアへの矢印 0:表示しない 1:表示する
    /// </summary>
    public int nextIconOnFlag;

    /// <summary>
    /// クエスト数
    /// </summary>
    public int questNum;
    /// <summary>
    /// Areas reachable from this one; each entry also carries the masses on the road to it.
    /// </summary>
    public NextAreaDataModel[] nextAreas;
}
