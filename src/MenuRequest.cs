/*
 * Converts a MenuIndexRes through res.convert and hands it to a non-null success handler.
 */
using System;
using msgpack;
using UnityEngine;


// メニュー情報取得
public class MenuRequest : MsgPackDataAPIRetryable
{
	public MenuRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<MenuIndexRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
