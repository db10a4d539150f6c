/*
 * One login bonus entry with reward name, number and type, sheet and step.
 */
using UnityEngine;

public class LoginBonusMstModel : ScriptableObject
{
	public string rewardName;
	public int rewardNum;
	public int rewardType;
	public int sheet;
	public int step;
}
