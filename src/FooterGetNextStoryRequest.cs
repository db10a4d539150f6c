/*
 * Calls the given handler, when not null, with the NextStoryDataRes converted by res.convert.
 */
using System;
using msgpack;
using UnityEngine;


// 次のストーリー取得
public class FooterGetNextStoryRequest : MsgPackDataAPIRetryable
{
	public FooterGetNextStoryRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<NextStoryDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
