using UnityEngine;

public class InviteReceivedRewardModel : ScriptableObject
{
	public InviteRewardItemModel[] reward;
}
