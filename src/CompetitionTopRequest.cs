/*
 * Requests the competition top data. A CompetitionTopListRes reply is converted to M using the
 * callback's method info, unless the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// 大試練トップ取得
public class CompetitionTopRequest : MsgPackDataAPIRetryable
{
	public CompetitionTopRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<CompetitionTopListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
