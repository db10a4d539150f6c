/*
 * Requests the loading tips. The reply is read as LoadingTipRes and goes through convert<M> to a
 * non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// ログイン時のローディングTips一覧取得
public class UserGetLoadingTipsRequest : MsgPackDataAPIRetryable
{
	public UserGetLoadingTipsRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<LoadingTipRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
