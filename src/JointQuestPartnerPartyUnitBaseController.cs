/*
 * Displays one unit of a partner's party on the party detail screen. Init writes the model's HP,
 * attack and defense to the labels and tints all three red when the model is marked corrected. It
 * then spawns a unit view under unitBaseContainer and hands it the same model.
 */
using UnityEngine;

/// パーティ詳細画面に、ユニットを表示するクラス.

public class JointQuestPartnerPartyUnitBaseController : UIControllerBase
{
	/************************************************************/
	// public変数
	/************************************************************/
	public UILabel hpLabel;
	public UILabel attackLabel;
	public UILabel defenseLabel;
	public GameObject unitBaseContainer;
	public GameObject unitBase;

	/************************************************************/
	// プロパティ
	/************************************************************/
	public PartyUnitModel model {
		get;
		set;
	}

	/************************************************************/
	// public関数群
	/************************************************************/

	//初期値設定し、ユニットを呼び出す
	// 力など要素
	public void Init()
	{
		hpLabel.text = model.hp.ToString ();
		attackLabel.text = model.attack.ToString ();
		defenseLabel.text = model.defense.ToString ();

		// Red marks all three values as adjusted; the text itself is the same either way.
		if (model.isCorrected) {
			hpLabel.color = Color.red;
			attackLabel.color = Color.red;
			defenseLabel.color = Color.red;

		}



		// Every call adds a new child view, and views added earlier stay in place.
		var unitView = NGUITools.AddChild (unitBaseContainer, unitBase);
		var unitBaseController = unitView.GetComponent<UnitBaseController> ();
		unitBaseController.PartyModel = model;

		unitBaseController.Init ();
	}
}
