/*
 * Drives one banner on the event quest top page for the joint quest held in model. Awake registers
 * the whole banner as a button. Init needs model set beforehand; it writes the quest title, the
 * user's distance and endDate, then shows the first distance reward not yet obtained. A click
 * records the quest in the shared BattleSelectedModel as a joint battle and switches to the event
 * quest detail page.
 */
using System;
using UnityEngine;

/// <summary>
/// 参加中／フレンドクエスト バナー情報制御
/// </summary>
public class JointQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController
{
	//==================================================================
	//Public変数
	//==================================================================

	public JointQuestDataModel model
	{
		get;
		set;
	}

	public UISprite DayIcon;
	//次のボーナスまで 距離
	public UILabel  NextRewardDistance;

	//MAX距離
	public UILabel MaxDistance;

	//次の報酬エリア
	public GameObject RewardArea;

	//アイテム表示先
	public GameObject RewardIconContainer;

	public GameObject ItemIconBase;

	//==================================================================
	//イベントハンドラ
	//==================================================================

	public void Awake()
	{
		RegistUIButton(this.gameObject, "OnBannerClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
	}

	//==================================================================
	//Public関数
	//==================================================================


	/// <summary>
	/// UIを初期化
	/// </summary>
	public override void Init()
	{
		QuestTitle.text = model.jointQuestName;
		// The distance is shown with an "m" suffix, so 1200 appears as "1200m".
		MaxDistance.text = model.userDistance + "m";

		// DateTime.Parse throws a FormatException if the model's end date string cannot be parsed.
		endDate = DateTime.Parse(model.endDate);

		//次の報酬を折り返すまで表示

		foreach (var targetDistances in model.targetDistance) 
		{
			// Only the first item of each distance entry decides whether that entry counts as
			// obtained. The loop stops at the first unobtained entry, so at most one reward icon
			// is added. When every entry is obtained, RewardArea keeps its prefab state.
			if(!targetDistances.distanceItem[0].wasObtained)
			{
				// The remaining distance is shown in yellow NGUI markup, e.g. 500 gives
				// "あと[ffd11b]500m[-]でGet!".
				NextRewardDistance.text = "あと[ffd11b]" + targetDistances.distance + "m" +  "[-]でGet!";

				//次の報酬表示

				var itemIconObj = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
				var itemIconCtrl = itemIconObj.GetComponent<ItemIconController>();
				itemIconCtrl.CategoryId = targetDistances.distanceItem[0].itemType;
				itemIconCtrl.ObjectId = targetDistances.distanceItem[0].itemId;
				itemIconCtrl.CardImg = targetDistances.distanceItem[0].unitImg;
				itemIconCtrl.Init();

				//次報酬表示表示
				RewardArea.SetActive(true);
				break;
			}
		}
	}

	private void OnBannerClicked()
	{
		// A banner without a model ignores clicks. Otherwise the battle type and quest id are
		// stored before the page switch starts.
		if (model == null)
		{
			return;
		}

		BattleSelectedModel battle = BattleSelectedModel.Get();
		battle.battleType = BattleType.JOINT	   ;
		battle.jointQuestId = this.model.jointQuestId;

		var page = Singleton<PageSwitchManager>.Instance;
		page.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, 
		                new EventQuestDetailPagePretask());
	}
}
