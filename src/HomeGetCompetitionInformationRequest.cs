/*
 * On success, converts the CompetitionInfoRes via res.convert with the handler's MethodInfo and
 * calls a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// 大試練ランキング情報取得
public class HomeGetCompetitionInformationRequest : MsgPackDataAPIRetryable
{
	public HomeGetCompetitionInformationRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<CompetitionInfoRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
