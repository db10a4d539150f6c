/*
 * Converts a HomeDataRes through res.convert and hands it to a non-null success handler.
 */
using System;
using msgpack;
using UnityEngine;


// ホームデータ取得
public class HomeRequest : MsgPackDataAPIRetryable
{
	public HomeRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<HomeDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
