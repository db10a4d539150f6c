/*
 * Requests /unit/get_unit_list. The reply is read as UnitListRes and goes through convert<M> to a
 * non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// ユニット一覧取得
public class UnitGetUnitListRequest : MsgPackDataAPIRetryable
{
	public UnitGetUnitListRequest()
	{
		setUrl("/unit/get_unit_list");
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UnitListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
