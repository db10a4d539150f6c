/*
 * Requests user data. The reply is read as UserDataRes and goes through convert<M> to a non-null
 * callback.
 */
using System;
using msgpack;
using UnityEngine;


// ユーザー情報取得
public class UserRequest : MsgPackDataAPIRetryable
{
	public UserRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UserDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
