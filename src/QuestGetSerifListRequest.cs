/*
 * Retryable MsgPack request that sends quest, step and self-position ids as query parameters and
 * decodes the reply as SerifListRes.
 */
using System;
using msgpack;
using UnityEngine;


// ソロクエスト時のセリフ取得
public class QuestGetSerifListRequest : MsgPackDataAPIRetryable
{
    public QuestGetSerifListRequest() {}

	public void SetIds(int questId, int questStepId, int questSelfPosition)
	{
		setUrl(Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId + "&quest_self_position=" + questSelfPosition);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		// The reply reaches the callback only when one was given, converted to M.
		setSuccessEvent<SerifListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
