/*
 * Calls the given handler, when not null, with the HomeBannersDataRes converted by res.convert.
 */
using System;
using msgpack;
using UnityEngine;


// ホームバナー取得
public class InfoGetHomeBannersRequest : MsgPackDataAPIRetryable
{
	public InfoGetHomeBannersRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<HomeBannersDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
