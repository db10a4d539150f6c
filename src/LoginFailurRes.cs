/*
 * Response carrying one LoginFailurModel in loginFail.
 */
using UniLinq;
using UnityEngine;


public  class LoginFailurRes : BaseMsgPackDataRes
{
	public LoginFailurModel loginFail;
}
