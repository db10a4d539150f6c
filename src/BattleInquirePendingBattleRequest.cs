/*
 * Request with no parameters; its PendingBattleRes reply is converted to the caller's model type
 * unless the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// 戦闘保留の問い合わせ
public class BattleInquirePendingBattleRequest : MsgPackDataAPIRetryable
{
	public BattleInquirePendingBattleRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<PendingBattleRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
