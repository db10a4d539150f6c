/*
 * Calls the given handler, when not null, with the LoginBonusResultRes converted by res.convert.
 */
using System;
using msgpack;
using UnityEngine;


// ログインボーナス確認
public class LoginbonusCheckRequest : MsgPackDataAPIRetryable
{
	public LoginbonusCheckRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<LoginBonusResultRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
