/*
 * Puts battle type, quest and step into the URL query, then converts a LoadingTipsRes for a
 * non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// 戦闘前のローディングTips取得
public class LoadingTipsRequest : MsgPackDataAPIRetryable
{
	public LoadingTipsRequest() {}

	public void SetParam(BattleType battleType, int questId, int questStepId)
	{
		// Appends to the current Url, so call it once; for example, quest 12 and step 3 end in
		// &quest_id=12&quest_step_id=3.
		setUrl(Url + "?battle_type=" + (int)battleType + "&quest_id=" + questId + "&quest_step_id=" + questStepId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<LoadingTipsRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
