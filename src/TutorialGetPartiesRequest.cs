/*
 * Reads the reply as PartyRes and passes it through convert<M> to the caller's callback. A null
 * callback drops the reply.
 */
using System;
using msgpack;
using UnityEngine;


// チュートリアル用パーティー取得
public class TutorialGetPartiesRequest : MsgPackDataAPIRetryable
{
	public TutorialGetPartiesRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<PartyRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
