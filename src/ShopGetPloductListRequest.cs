/*
 * Calls the given handler, when not null, with the ProductListRsltRes converted by res.convert.
 */
using System;
using msgpack;
using UnityEngine;


// ショップ商品一覧取得
public class ShopGetPloductListRequest : MsgPackDataAPIRetryable
{
	public ShopGetPloductListRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<ProductListRsltRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
