/*
 * On construction, posts the stored BattleResultModel to "/battle/battle_result" and registers the
 * request. On success, the returned BattleEffectModel is stored in DataBase.
 */
using UnityEngine;

/// <summary>
/// バトルリタイア確認直後のデータ取得タスク.
/// </summary>
public class BattleRetirePreTask : ConnectionTask {
	public BattleRetirePreTask()
	{
		// A BattleResultModel must already be in DataBase when this task is constructed.
		BattleResultModel brm = Singleton<DataBase>.Instance.GetModel<BattleResultModel>();
		BattleResultReq req = new BattleResultReq(brm);
		MsgPackDataAPI conn 
			= MsgPackDataAPI.CreatePostConnection<BattleResultReq, BattleEffectRes>(	
				"/battle/battle_result", req, OnReceiveBattleEffect );
		this.AddApiRequest(conn);
	}

	private void OnReceiveBattleEffect ( BattleEffectRes res )
	{
		// 正常データ取得時
		if ( res.header.IsSuccess() ) 
		{
			Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(res.battleEffect);
		}
		else
		{
			// On failure only a warning is logged, and no BattleEffectModel is stored.
			Debug.LogWarning(
				"server error: [" + res.header.status + "]" + res.header.errorMessage
				);
		}
	}
}
