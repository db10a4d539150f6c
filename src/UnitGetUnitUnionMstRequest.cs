/*
 * Requests the unit union master. The reply is read as UnitUnionMstRes, passed through convert<M>,
 * and dropped when the callback is null.
 */
using System;
using msgpack;
using UnityEngine;


// ユニット統合マスタ取得
public class UnitGetUnitUnionMstRequest : MsgPackDataAPIRetryable
{
	public UnitGetUnitUnionMstRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UnitUnionMstRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
