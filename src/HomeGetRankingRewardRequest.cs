/*
 * On success, converts the EventQuestGetRankingRewardRes via res.convert with the handler's
 * MethodInfo and calls a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// ランキング報酬取得
public class HomeGetRankingRewardRequest : MsgPackDataAPIRetryable
{
	public HomeGetRankingRewardRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<EventQuestGetRankingRewardRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
