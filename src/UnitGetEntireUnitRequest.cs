/*
 * Builds the /unit/get_entire_unit request for one unit. The reply is read as EntireUnitRes and
 * converted for a non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// ユニット詳細取得
public class UnitGetEntireUnitRequest : MsgPackDataAPIRetryable
{
	public UnitGetEntireUnitRequest()
	{
		setUrl("/unit/get_entire_unit");
	}

	public void SetUnitDataId(int unitDataId)
	{
		// Appends to the current Url, so call it once. Id 42 gives
		// /unit/get_entire_unit?unit_data_id=42, and a second call adds another query.
		setUrl(Url + "?unit_data_id=" + unitDataId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<EntireUnitRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
