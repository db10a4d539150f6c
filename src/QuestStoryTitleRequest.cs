/*
 * Retryable MsgPack request that sends a quest id query parameter; the StoryTitleRes reply is
 * converted to M using the callback's MethodInfo.
 */
using System;
using msgpack;
using UnityEngine;


// ソロクエストストーリータイトル取得
public class QuestStoryTitleRequest : MsgPackDataAPIRetryable
{
    public QuestStoryTitleRequest() {}

	public void SetQuestId(int questId)
	{
		setUrl(Url + "?quest_id=" + questId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<StoryTitleRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
