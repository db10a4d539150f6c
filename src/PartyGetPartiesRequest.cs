/*
 * Hands a non-null success handler the PartyRes converted by res.convert with the handler's
 * method.
 */
using System;
using msgpack;
using UnityEngine;


// パーティー取得
public class PartyGetPartiesRequest : MsgPackDataAPIRetryable
{
	public PartyGetPartiesRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<PartyRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
