/*
 * On success, converts the BattlePartnerBonusRes via res.convert with the handler's MethodInfo and
 * calls a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// 助っ人ボーナス取得
public class HomeBattlePartnerBonusRequest : MsgPackDataAPIRetryable
{
	public HomeBattlePartnerBonusRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<BattlePartnerBonusRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
