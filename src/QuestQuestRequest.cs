/*
 * Retryable MsgPack request that sends an area id as a query parameter and decodes a QuestListRes
 * reply.
 */
using System;
using msgpack;
using UnityEngine;


// ソロクエスト情報取得
public class QuestQuestRequest : MsgPackDataAPIRetryable
{
    public QuestQuestRequest() {}

	public void SetAreaId(int areaId)
	{
		setUrl(Url + "?area_id=" + areaId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		// With a null callback, the decoded reply is dropped.
		setSuccessEvent<QuestListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
