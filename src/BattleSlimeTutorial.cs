/*
 * Builds a tutorial battle from server battle data the same way as the basic tutorial, but it
 * tracks no units and runs no scripted steps. On a win it saves SecondBattleEnd to the server and,
 * inside the connection's callback, switches to the area page of main_scene.
 */
using UnityEngine;

public class BattleSlimeTutorial : BattleTutorial
{
	public override void OnInit()
	{
		// サーバー側から戦闘情報を読み込む
		var battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		var battleStartData = new BattleStartData();
		battleStartData.SetFromOnlineData(battleDataModel, true);

		// コンテキスト情報を設定
		context.useServerValues = true;
		context.startData = battleStartData;
		context.ApplyServerSetting();
		context.runtimeSetting = new BattlePageRuntimeSetting();
		context.ResetRuntimeSetting ();

		var objectLoader = GetComponent<BattleObjectLoader>();
		objectLoader.LoadInitial(battleStartData, context);
		context.mainCamera.Init(context);
		context.ui.Init(context);
		context.OnWinBattle += OnWinBattle;
		context.isBossBattle = false;
	}

	private void OnWinBattle()
	{
		TutorialManager.SetTutorialStatus(
			TutorialManager.TutorialStatus.SecondBattleEnd,
			(api) => {
				Singleton<BasicConnectionUtility>.Instance.StartConnection(
					api,
					() => {
						Singleton<PageSwitchManager>.Instance.SwitchScene(
							"main_scene",
							"area_page",
							PageSwitchManager.Effect.Loading,
							new AreaPagePretask(1, 1, false));
					},
					PageSwitchManager.Effect.None);
			});
	}
}
