/*
 * Login bonus result: the full list, today's and next entries, today's special rewards and a
 * processed flag.
 */
using UnityEngine;

public class LoginBonusResultModel : ScriptableObject
{
	public LoginBonusMstModel[] loginBonusList;
	public LoginBonusMstModel loginBonusNext;
	public LoginBonusMstModel loginBonusToday;
	public LoginSpecialRewardMstModel[] loginSpecialRewardToday;
	public bool processed;
}
