using UnityEngine;

/// <summary>
/// One share target's submit result.
/// </summary>
public class BattleNormalSubmitModel : ScriptableObject
{
    /// <summary>
    /// Values for snsType.
    /// </summary>
    public static readonly int SNSTYPE_FACEBOOK = 1;
    /// <summary>
    /// Values for snsType.
    /// </summary>
    public static readonly int SNSTYPE_TWITTER = 2;

    /// <summary>
    /// SNS
    /// 1: facebook
    /// 2: twitter
    /// </summary>
    public int snsType;

    /// <summary>
    /// submittedToday
    /// </summary>
    public bool submittedToday;

    /// <summary>
    /// 0: nothing
    /// 1: item
    /// 2: stone
    /// </summary>
    public int rewardType;

    /// <summary>
    /// rewardType=1: itemId
    /// rewardType=2: number of stone
    /// </summary>
    public int rewardId;

    /// <summary>
    /// ssMessage
    /// </summary>
    public string ssMessage;
    
    /// <summary>
    /// There's reward?
    /// </summary>
    public bool gotReward;
}
