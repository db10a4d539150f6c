/*
 * Requests the unit level master. The reply is read as UnitLevelMstRes, passed through convert<M>,
 * and dropped when the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// ユニットレベルマスタ取得
public class UnitGetUnitLevelMstRequest : MsgPackDataAPIRetryable
{
	public UnitGetUnitLevelMstRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UnitLevelMstRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
