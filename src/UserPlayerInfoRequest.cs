/*
 * Requests the player's own info. The reply is read as MenuPlayerinfoRes and converted for a
 * non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// プレイヤー情報取得
public class UserPlayerInfoRequest : MsgPackDataAPIRetryable
{
	public UserPlayerInfoRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<MenuPlayerinfoRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
