using UniLinq;
using UnityEngine;

/// <summary>
/// 全体マップ
/// </summary>
public  class WorldMapListRes : BaseMsgPackDataRes
{
    /// <summary>
    /// ワールドリスト
    /// </summary>
    public WorldMapDataModel[] worldMapList;
}
