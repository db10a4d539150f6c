/*
 * Shows the quest name as the result title and advances when its tween reports that it has
 * finished.
 */
using UnityEngine;

public class QuestResultBaseController : QuestResultStepController
{
	public UILabel title;
	
	void Start () {
		BattleDataModel battle = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		title.text = battle.questName;
	}

	public void OnFinishTween() {
		GoNext();
	}

	/// <summary>
	/// Does nothing, replacing the base step's Hide.
	/// </summary>
	public override void Hide() {
		// nop
	}
}
