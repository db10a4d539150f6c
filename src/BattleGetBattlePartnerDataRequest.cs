/*
 * Request with no parameters; its BattlePartnerDataRes reply is converted to the caller's model
 * type, skipping a null callback.
 */
using System;
using msgpack;
using UnityEngine;


// 戦闘後の助っ人情報取得
public class BattleGetBattlePartnerDataRequest : MsgPackDataAPIRetryable
{
	public BattleGetBattlePartnerDataRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<BattlePartnerDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
