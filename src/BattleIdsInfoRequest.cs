/*
 * Request that puts a battle ID in the query and converts its BattleIdsInfoRes reply to the
 * caller's model type, skipping a null callback.
 */
using System;
using msgpack;
using UnityEngine;


// 中断中の戦闘のID取得
public class BattleIdsInfoRequest : MsgPackDataAPIRetryable
{
	public BattleIdsInfoRequest() {}

	public void SetBattleId(long battleId)
	{
		setUrl(Url + "?battle_id=" + battleId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<BattleIdsInfoRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
