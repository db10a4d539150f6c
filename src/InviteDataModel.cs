/*
 * Holds an invite id, count, config and the rewards already received.
 */
using UnityEngine;

public class InviteDataModel : ScriptableObject
{
	public InviteConfigModel inviteConfig;
	public int inviteCount;
	public string inviteId;
	public InviteReceivedRewardModel[] receivedReward;
}
