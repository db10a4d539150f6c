/*
 * Request that puts a pending battle ID in the query; its StartPendingBattleRes reply is converted
 * to the caller's model type unless the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// 保留中の戦闘を再開
public class BattleStartPendingBattleRequest : MsgPackDataAPIRetryable
{
	public BattleStartPendingBattleRequest() {}

	public void SetId(long pendingBattleId)
	{
		setUrl(Url + "?pending_battle_id=" + pendingBattleId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<StartPendingBattleRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
