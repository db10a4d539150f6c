using System;
using msgpack;
using UnityEngine;


// ミッション一覧取得
public class MissionRequest : MsgPackDataAPIRetryable
{
	private bool history;

	public MissionRequest() {}

	public void GetTop()
	{
		history = false;
		setUrl("/mission/top");
	}

	public void GetHistory()
	{
		history = true;
		setUrl("/mission/history");
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		// The top and the history come in separate fields of the same response.
		setSuccessEvent<MissionDataRes>(res => { if (onSuccess != null) onSuccess((M)(object)(history ? res.historyData : res.topData)); });
	}
}
