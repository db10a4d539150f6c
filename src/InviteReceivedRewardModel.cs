using UnityEngine;

/// <summary>
/// Rewards received for one invitation.
/// </summary>
public class InviteReceivedRewardModel : ScriptableObject
{
	public InviteRewardItemModel[] reward;
}
