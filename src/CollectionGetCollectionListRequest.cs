/*
 * Requests the unit collection. A CollectionListRes reply is converted to M using the callback's
 * method info and passed on, unless the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// ユニット図鑑取得
public class CollectionGetCollectionListRequest : MsgPackDataAPIRetryable
{
	public CollectionGetCollectionListRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<CollectionListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
