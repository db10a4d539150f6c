/*
 * Special login reward entry with master id, title, and reward name, number and type.
 */
using UnityEngine;

public class LoginSpecialRewardMstModel : ScriptableObject
{
	public int mstId;
	public string rewardName;
	public int rewardNum;
	public int rewardType;
	public string title;
}
