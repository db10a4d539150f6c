/*
 * On success, converts the PentagramTopRes via res.convert with the handler's MethodInfo and calls
 * a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// ペンタグラム取得
public class PentagramTopRequest : MsgPackDataAPIRetryable
{
	public PentagramTopRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<PentagramTopRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
