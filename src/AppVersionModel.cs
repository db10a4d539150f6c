using UnityEngine;

/// <summary>
/// Version check result, held in a ScriptableObject like the other models.
/// </summary>
public class AppVersionModel : ScriptableObject
{
    /// <summary>
    /// A flag from the version check that the client can branch on.
    /// </summary>
    public bool isReview;

    /// <summary>
    /// When true, the client is expected to send the user to storeUrl.
    /// </summary>
    public bool isNeedUpdate;

    /// <summary>
    /// 新規コードの入力報酬
    /// </summary>
    public int rewardNum;

    /// <summary>
    /// 最新バージョン
    /// </summary>
    public string latestVersion;

    /// <summary>
    /// The store page link used together with isNeedUpdate.
    /// </summary>
    public string storeUrl;

}
