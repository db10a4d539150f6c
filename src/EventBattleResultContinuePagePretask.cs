using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the continue offer for a lost event battle (BattleContinueModel: recovery, summon stones,
/// products) before the continue page opens over the battle.
/// </summary>
public class EventBattleResultContinuePagePretask : ConnectionTask
{
	private BattleResultModel resultModel;

	/// <summary>
	/// Without a result the one stored in DataBase is used.
	/// </summary>
	public EventBattleResultContinuePagePretask(BattleResultModel resultModel = null)
	{
		this.resultModel = resultModel;
	}

	public override void OnStartConnection()
	{
		BattleResultModel result = resultModel ?? Singleton<DataBase>.Instance.GetModel<BattleResultModel>();
		AddTextureList("atlas", new List<string> { "popup_page_parts.png" }, false);

		Singleton<DataBase>.Instance.DeleteModel<BattleContinueModel>();
		AddApiRequest(MsgPackDataAPI.CreateConnection<BattleContinueRes>(
			"/battle/get_continue_info?battle_id=" + (result != null ? result.battleId : 0), OnReceiveContinue));
	}

	private void OnReceiveContinue(BattleContinueRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleContinueModel>(res.battleContinue);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
