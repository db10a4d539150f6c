/*
 * Builds the /unit/sell_unit request for a set of unit ids. The reply is read as UnitSellResultRes
 * and converted for a non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// ユニット売却
public class UnitSellUnitRequest : MsgPackDataAPIRetryable
{
	public UnitSellUnitRequest()
	{
		setUrl("/unit/sell_unit");
	}

	public void SetUnitIds(string[] unitDataIds)
	{
		// Ids are comma-joined after the current Url: {"3","7"} gives ?unit_data_ids=3,7. Call
		// this once, since each call appends again.
		setUrl(Url + "?unit_data_ids=" + string.Join(",", unitDataIds));
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UnitSellResultRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
