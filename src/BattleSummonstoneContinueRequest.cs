/*
 * Request that puts a battle ID in the query and converts its SummonstoneContinueRes reply to the
 * caller's model type, skipping a null callback.
 */
using System;
using msgpack;
using UnityEngine;


// 召喚石でコンティニュー
public class BattleSummonstoneContinueRequest : MsgPackDataAPIRetryable
{
	public BattleSummonstoneContinueRequest() {}

	public void SetBattleId(long battleId)
	{
		setUrl(Url + "?battle_id=" + battleId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<SummonstoneContinueRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
