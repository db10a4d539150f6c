/*
 * Fixes its URL in the constructor, then on success converts a FieldSummaryListRes with
 * res.convert and calls a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// フィールド進行度取得
public class HomeGetFieldSummaryListRequest : MsgPackDataAPIRetryable
{
	public HomeGetFieldSummaryListRequest()
	{
		setUrl("/home/get_field_summary_list/");
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<FieldSummaryListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
