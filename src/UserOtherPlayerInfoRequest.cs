/*
 * Requests another player's info. The reply is read as MenuPlayerinfoRes and converted for a
 * non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// 他プレイヤー情報取得
public class UserOtherPlayerInfoRequest : MsgPackDataAPIRetryable
{
	public UserOtherPlayerInfoRequest() {}

	public void SetUID(int uid)
	{
		// Appends to the end of Url, so uid 5 adds ?uid=5. Each call appends again.
		setUrl(Url + "?uid=" + uid);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<MenuPlayerinfoRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
