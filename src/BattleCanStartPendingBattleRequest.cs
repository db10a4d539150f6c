/*
 * Builds a retryable MsgPack request that sends a pending battle id as a query parameter and reads
 * the reply as EmptyRes.
 */
using System;
using msgpack;
using UnityEngine;


// 対戦可能時刻到来通知
public class BattleCanStartPendingBattleRequest : MsgPackDataAPIRetryable
{
	public BattleCanStartPendingBattleRequest() {}

	public void SetId(long pendingBattleId)
	{
		setUrl(Url + "?pending_battle_id=" + pendingBattleId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<EmptyRes>(_ => { });
	}
}
