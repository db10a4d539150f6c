/*
 * Shared base for the event quest detail pages: it registers the page's buttons by name, draws the
 * player's stamina and rank bars, tints the gate key icons, fills the reward count, distance and
 * ranking labels, and runs the gate key charge popup. Subclasses assign the four protected Action
 * hooks and call these helpers from their own setup; the charge, help and remaining-time steps act
 * only through those hooks. Opening a popup narrows the NGUI camera's event mask to the popup
 * layer, and each close path sets it back to the default layer.
 */
using System;
using System.Collections;
using UnityEngine;

public class EventQuestDetailPageController : UIControllerBase
{
	public GameObject NGUICamera;
	public UILabel QuestTitleLabel;
	public GameObject PageBackBtn;
	public GameObject GoBtn;
	public UILabel UseStaminaLabel;
	public GameObject RewardListContainer;
	public GameObject RewardListItemBase;
	public UISprite RewardListBar;
	public UIAtlas EventQuestPartsAtlas;
	public UILabel MaxDistanceLabel;
	public UILabel RankingLabel;
	public GameObject RankingBtn;
	public GameObject NextRewardIconContainer;
	public GameObject IconBase;
	public UILabel NextRewardItemLabel;
	public UILabel RemainingDistanceLabel;
	public GameObject HelpBtn;
	public UILabel GateKeyRemainTime;
	public UILabel GetItemCnt;
	public GameObject RankingBase;

	public UIGrid GateKeyGrid;
	public GameObject ConfirmPopup;
	public UILabel ConfirmPopupTitle;
	public UILabel ConfirmPopupBody;
	public GameObject ConfirmBtns1;
	public GameObject ConfirmBtns2;
	public GameObject GatekeyChargeOkBtn;
	public GameObject GateKeyChargeCancelBtn;
	public GameObject ShopBtn;
	public GameObject ConfirmBtns2ReturnBtn;
	public GameObject ChargeGateKeyBtn;
	public UILabel RankLabel;
	public UISlider RankSlider;
	public UILabel APLabel;
	public UISlider APSlider;
	public UILabel LabelRankDetail;
	public GameObject LeftArrow;
	public GameObject RightArrow;
	public GameObject ItemScroll;

	protected Action OnChargeGateKeyEvent;
	protected Action OnHelpBtnClickEvent;
	protected Action OnHelpCloseEvent;
	protected Action<string> OnGateKeyRemainEvent;
	/// <summary>
	/// True while the page is still loading; the ranking button ignores taps until
	/// SetFriendRankingDisp clears it after the ranking icons have loaded.
	/// </summary>
	public bool isWorking;
	/// <summary>
	/// When true, Update redraws the gate key countdown every frame from gateKeyRemainTime.
	/// </summary>
	protected bool timerReady;
	protected DateTime questEndDate;
	protected DateTime gateKeyRemainTime;

	private void Update()
	{
		if (!timerReady)
		{
			return;
		}
		// Reformats the time left until gateKeyRemainTime each frame, so the label ticks without a
		// coroutine.
		GateKeyRemainTime.text = Singleton<TimerUtility>.Instance.GetRemainTimeByFormat("HH:mm:ss", gateKeyRemainTime);
	}

	/// <summary>
	/// Each button is wired only if assigned, so a page lacking some of them still works; the
	/// cancel button and the second return button share the handler that resets the charge popup.
	/// </summary>
	protected void RegistBtns()
	{
		if (PageBackBtn != null)
		{
			RegistUIButton(PageBackBtn, "OnPageBackBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (GoBtn != null)
		{
			RegistUIButton(GoBtn, "OnGoBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (RankingBtn != null)
		{
			RegistUIButton(RankingBtn, "OnRankingBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (HelpBtn != null)
		{
			RegistUIButton(HelpBtn, "OnHelpBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ChargeGateKeyBtn != null)
		{
			RegistUIButton(ChargeGateKeyBtn, "OnChargeGateKeyBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (GatekeyChargeOkBtn != null)
		{
			RegistUIButton(GatekeyChargeOkBtn, "OnChargeGatekey", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (GateKeyChargeCancelBtn != null)
		{
			RegistUIButton(GateKeyChargeCancelBtn, "OnChargeGateKeyReturn", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ConfirmBtns2ReturnBtn != null)
		{
			RegistUIButton(ConfirmBtns2ReturnBtn, "OnChargeGateKeyReturn", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (LeftArrow != null)
		{
			RegistUIButton(LeftArrow, "OnLeftArrowClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (RightArrow != null)
		{
			RegistUIButton(RightArrow, "OnRightArrowClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	/// <summary>
	/// Lets a subclass assign fresh hooks on each enable without keeping handlers from an earlier
	/// setup.
	/// </summary>
	protected void UnsetEventsAction()
	{
		OnChargeGateKeyEvent = null;
		OnHelpBtnClickEvent = null;
		OnHelpCloseEvent = null;
		OnGateKeyRemainEvent = null;
	}

	/// <summary>
	/// Draws nothing when no user model is stored. Rank progress is experience within the current
	/// level: exp 1500, accumExp 1200 and nextExp 600 give 300/600, so the slider is 0.5; the float
	/// casts keep the ratios from truncating to 0.
	/// </summary>
	protected void ShowUserStatus()
	{
		UserDataModel model = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (model != null)
		{
			APLabel.text = string.Format("体力:[ffd11b]{0}[-]/{1}", model.stamina, model.staminaMax);
			RankLabel.text = string.Format("Rank:[ffd11b]{0}[-]", model.level);
			APSlider.value = (float)model.stamina / (float)model.staminaMax;
			RankSlider.value = (float)(model.exp - model.playerParameterMst.accumExp) / (float)model.playerParameterMst.nextExp;
			LabelRankDetail.text = string.Format("{0}/{1}", model.exp - model.playerParameterMst.accumExp, model.playerParameterMst.nextExp);
		}
	}

	/// <summary>
	/// Walks the grid's children in transform order, tinting the first userGateKeyCnt white and the
	/// rest gray: five key sprites and a count of 3 give three white and two gray; a count of 0
	/// grays them all. Each child needs a UISprite.
	/// </summary>
	protected void DispGateKey(int userGateKeyCnt)
	{
		int keyIndex = 1;
		foreach (Transform keyTransform in GateKeyGrid.transform)
		{
			UISprite keySprite = keyTransform.GetComponent<UISprite>();
			if (keyIndex <= userGateKeyCnt)
			{
				keySprite.color = Color.white;
			}
			else
			{
				keySprite.color = Color.gray;
			}
			keyIndex++;
		}
	}

	/// <summary>
	/// Clears icons and list items from an earlier build; the template RewardListItemBase sits in
	/// the list container and is kept because new items are cloned from it.
	/// </summary>
	protected void DeleteRewardListObj()
	{
		foreach (Transform child in NextRewardIconContainer.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		foreach (Transform child in RewardListContainer.transform)
		{
			if (child.gameObject != RewardListItemBase)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Counts every reward item across all distance targets: targets holding 3 and 2 items with one
	/// obtained show 1／5.
	/// </summary>
	protected void SetObtainedRewardItemCnt(CompetitionQuestTargetDistanceModel[] targetDistance)
	{
		int totalCount = 0;
		int obtainedCount = 0;
		foreach (CompetitionQuestTargetDistanceModel target in targetDistance)
		{
			totalCount += target.distanceItem.Length;
			foreach (CompetitionQuestDistanceItemModel item in target.distanceItem)
			{
				if (item.wasObtained)
				{
					obtainedCount++;
				}
			}
		}
		GetItemCnt.text = "[ffd11b]" + obtainedCount + "[-]／[ffd11b]" + totalCount + "[-]";
	}

	protected void CreateMaxDistance(int distance)
	{
		MaxDistanceLabel.text = "最大 [ffd800]" + distance + "m[-]";
	}

	protected void CreateRanking(int ranking)
	{
		RankingLabel.text = ranking + "位";
	}

	private void OnPageBackBtnClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
	}

	/// <summary>
	/// Input is masked to no layer before the ranking page loads on top, so nothing here reacts
	/// meanwhile.
	/// </summary>
	private void OnRankingBtnClicked()
	{
		if (!isWorking)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_ranking_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new EventQuestRankingPagePretask());
		}
	}

	/// <summary>
	/// Runs the subclass hook, then routes input to the popup layer so only the help window takes
	/// clicks.
	/// </summary>
	private void OnHelpBtnClicked()
	{
		if (OnHelpBtnClickEvent != null)
		{
			OnHelpBtnClickEvent();
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}

	protected void OnHelpCloseBtnClicked()
	{
		if (OnHelpCloseEvent != null)
		{
			OnHelpCloseEvent();
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Fills the rows of RankingBase in order with the friend ranking that landed, once their unit
	/// icons are loaded; the page is then no longer busy, so the ranking button opens the ranking.
	/// </summary>
	protected void SetFriendRankingDisp()
	{
		RealtimeRankingModel ranking = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();
		// A missing ranking model becomes an empty array, so the load callback still runs and
		// clears isWorking.
		RankingListModel[] rows = ranking != null ? ranking.rankingList : new RankingListModel[0];
		foreach (RankingListModel row in rows)
		{
			BackgroundLoader.AddTexture("unit/icon", row.unitImg + ".png");
		}
		BackgroundLoader.StartLoad(() =>
		{
			RankingUnitBaseController[] rowControllers = RankingBase.GetComponentsInChildren<RankingUnitBaseController>(true);
			// Stops at whichever runs out first, rows or row controllers; the true argument
			// includes inactive rows.
			for (int i = 0; i < rowControllers.Length && i < rows.Length; i++)
			{
				rowControllers[i].rankerData = rows[i];
				rowControllers[i].Init();
			}
			isWorking = false;
		});
	}

	/// <summary>
	/// Waits one second, parses remainTime as a time, takes one second off and shows it, so
	/// 00:00:10 becomes 00:00:09 in the current culture's long time format; the result then goes to
	/// OnGateKeyRemainEvent when set.
	/// </summary>
	protected IEnumerator CountDownGateKeyRemainingTime(string remainTime)
	{
		yield return new WaitForSeconds(1f);
		string time = DateTime.Parse(remainTime).AddSeconds(-1.0).ToLongTimeString();
		GateKeyRemainTime.text = time;
		if (OnGateKeyRemainEvent != null)
		{
			OnGateKeyRemainEvent(time);
		}
	}

	/// <summary>
	/// Opens the popup on its first button set with the user's coin count; OK leads to
	/// OnChargeGatekey, cancel to OnChargeGateKeyReturn.
	/// </summary>
	protected void OnChargeGateKeyBtnClicked()
	{
		UserDataModel model = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		ConfirmPopup.SetActive(true);
		ConfirmPopupTitle.text = "ゲートキー補充";
		ConfirmPopupBody.text = "召喚石1個を使用すると、\nゲートキーを全て補充できます。\nゲートキーを補充しますか？\n（所持召喚石：" + model.coin + "個）";
		ConfirmBtns1.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
	}

	/// <summary>
	/// With at least one coin the charge goes to the subclass hook; with none, the same popup
	/// becomes a purchase prompt by hiding OK and showing the shop button.
	/// </summary>
	private void OnChargeGatekey()
	{
		UserDataModel model = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (model.coin > 0)
		{
			if (OnChargeGateKeyEvent != null)
			{
				OnChargeGateKeyEvent();
			}
		}
		else
		{
			GatekeyChargeOkBtn.SetActive(false);
			ShopBtn.SetActive(true);
			ConfirmPopupTitle.text = "召喚石購入";
			ConfirmPopupBody.text = string.Format("召喚石を所持していません。{0}購入画面へ移動しますか？", Environment.NewLine);
		}
	}

	/// <summary>
	/// Restores the first button set with OK shown and shop hidden, so the next open starts from
	/// the charge prompt after a purchase prompt or charge result.
	/// </summary>
	private void OnChargeGateKeyReturn()
	{
		ConfirmPopup.SetActive(false);
		ConfirmBtns2.SetActive(false);
		ConfirmBtns1.SetActive(true);
		ShopBtn.SetActive(false);
		GatekeyChargeOkBtn.SetActive(true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	private void OnLeftArrowClicked()
	{
		Debug.Log("OnLeftArrowClicked");
	}

	private void OnRightArrowClicked()
	{
		Debug.Log("OnRightArrowClicked");
	}
}
