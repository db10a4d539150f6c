/*
 * Response carrying one LoginBonusResultModel in loginBonusResult.
 */
using UniLinq;
using UnityEngine;


public  class LoginBonusResultRes : BaseMsgPackDataRes
{
	public LoginBonusResultModel loginBonusResult;
}
