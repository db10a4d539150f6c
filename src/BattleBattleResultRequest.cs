using System;
using msgpack;
using UnityEngine;


// 戦闘結果送信
public class BattleBattleResultRequest : MsgPackDataAPIRetryable
{
	public BattleBattleResultRequest()
	{
		setUrl("/battle/battle_result");
	}

	public void SetData(BattleResultReq req)
	{
		setPostData(req);
	}

	/// <summary>
	/// battle, mass, competition, joint or day_quest: the kind of battle the result is for.
	/// </summary>
	public void SetBattleType(string type)
	{
		setUrl(Url + "?type=" + type);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<BattleEffectRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
