/*
 * Runs the base setup with Init overridden as empty, so the base battle request is replaced by a
 * tutorial request for the questId given to the constructor. The first tutorial battle also
 * fetches a "unit/full" texture.
 */
using System.Collections.Generic;

/// <summary>
/// チュートリアルバトル用PreTask
/// </summary>
public class BattleTutorialPreTask : BattlePreTask
{
	private int questId;

	public	BattleTutorialPreTask ( int questId )
	{
		this.questId = questId;
	}

	public override void OnStartConnection()
	{
		base.OnStartConnection();

		BattleGetBattleDataRequest req = new BattleGetBattleDataRequest();
		Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
		req = GetData<BattleGetBattleDataRequest, BattleDataModel>(
			OnReceiveBattleData
			);
		req.SetTutorialTypeParams( questId );

		if (TutorialManager.IsFirstBattle() ) {
			// チュートリアルで箱も出します
			string type = "unit/full";
			List<string> texPathList = new List<string>();
			texPathList.Add("50011.png");
			AddTextureList(type, texPathList, false);
		}
	}

	/// <summary>
	/// Left empty so base Init's request selection, Everyplay setting and summon-stone flag reset
	/// do not run.
	/// </summary>
	protected override void Init()
	{
	}
}
