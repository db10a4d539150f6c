using UnityEngine;

/// <summary>
/// フレンド探索クエストで使用するフレンドパーティー
/// </summary>
public class FriendPartyModel : ScriptableObject
{
    /// <summary>
    /// フレンドユニット
    /// </summary>
    public PartyUnitDetailModel[] friendUnit;
    
    /// <summary>
    /// フレンドパーティーの最大移動値
    /// </summary>
    public int maxMoveDistance;   
}
