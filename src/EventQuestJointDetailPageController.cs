/*
 * Builds the joint quest detail page on every enable from the first JointQuestDataModel in
 * DataBase: player status, reward track, next reward, gate keys and their recharge timer. It then
 * asks the server for the friend ranking and passes the result to the base SetFriendRankingDisp,
 * which clears isWorking. Its own handlers fill the base class's charge and help hooks, and a
 * successful charge sets the stored key count to the maximum.
 */
using System;
using UnityEngine;

public class EventQuestJointDetailPageController : EventQuestDetailPageController
{
	public GameObject DiscriptionWindow;
	public GameObject DiscriptionCloseBtn;
	private JointQuestDataModel[] _jointDataList;
	private bool _eventEnd;
	private RealtimeRankingModel _topRankData;
	/// <summary>
	/// Starts true so only the first enable computes the gate key deadline; later enables of the
	/// same object keep it.
	/// </summary>
	private bool _isGateKeyRemainTimeSet = true;

	private void OnEnable()
	{
		SetAtlasTexture();
		timerReady = false;
		isWorking = true;
		RegistBtns();
		// Hooks are reset and old list objects removed before drawing, so re-enabling does not
		// stack handlers or items.
		UnsetEventsAction();
		SetEventsAction();
		ShowUserStatus();
		DeleteRewardListObj();
		_jointDataList = Singleton<DataBase>.Instance.GetModel<JointQuestDataModel[]>();
		RegistUIButton(DiscriptionCloseBtn, "OnHelpCloseBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		questEndDate = DateTime.Parse(_jointDataList[0].endDate);
		QuestTitleLabel.text = _jointDataList[0].jointQuestName;
		UseStaminaLabel.text = _jointDataList[0].useGateKey.ToString();
		SetObtainedRewardItemCnt(_jointDataList[0].targetDistance);
		JointCreateRewardListItem();
		CreateMaxDistance(_jointDataList[0].userDistance);
		CreateRanking(_jointDataList[0].userRanking);
		JointCreateNextRewardItem();
		DispGateKey(_jointDataList[0].userGateKey);
		GateKeyRemainTime.text = _jointDataList[0].gateKeyRemainingTime;
		// The countdown runs only while keys are below the maximum; a full set leaves the timer
		// off and the label shows the stored text.
		if (_jointDataList[0].userGateKey < _jointDataList[0].gateKeyMax)
		{
			if (_isGateKeyRemainTimeSet)
			{
				gateKeyRemainTime = Singleton<TimerUtility>.Instance.GetLimitDateTime(_jointDataList[0].gateKeyRemainingTime);
				_isGateKeyRemainTimeSet = false;
			}
			timerReady = true;
		}
		BattleSelectedModel model = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		// The callback draws the ranking even when the request fails, using whatever ranking model
		// is already stored, so isWorking is still cleared.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_joint_quest?joint_quest_id=" + model.jointQuestId, delegate(RealtimeRankingRes res)
		{
			if (res.header.IsSuccess())
			{
				Singleton<DataBase>.Instance.SetModel(res.realtimeRanking);
			}
			SetFriendRankingDisp();
		});
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	private void SetEventsAction()
	{
		OnChargeGateKeyEvent = OnChargeGatekeyAction;
		OnHelpBtnClickEvent = OnHelpBtnClickedAction;
		OnHelpCloseEvent = OnHelpCloseBtnClickedAction;
	}

	private void OnGoBtnClicked()
	{
		if (!_eventEnd)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_partner_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EventQuestPartnerSelectPagePretask());
		}
	}

	private void OnChargeGatekeyAction()
	{
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", OnGateKeyCharged);
		Singleton<APIManager>.Instance.StartConnection(api);
	}

	/// <summary>
	/// Both outcomes switch to the second button set, whose return button resets the popup. On
	/// success the stored key count becomes the maximum and the countdown stops.
	/// </summary>
	private void OnGateKeyCharged(EmptyRes res)
	{
		ConfirmBtns1.SetActive(false);
		ConfirmBtns2.SetActive(true);
		if (res.header.status == 6)
		{
			ConfirmPopupTitle.text = "補充しました";
			ConfirmPopupBody.text = res.header.errorMessage;
			int gateKeyMax = 0;
			gateKeyMax = _jointDataList[0].gateKeyMax;
			_jointDataList[0].userGateKey = gateKeyMax;
			GateKeyRemainTime.text = "00:00:00";
			timerReady = false;
			DispGateKey(gateKeyMax);
		}
		else
		{
			ConfirmPopupTitle.text = "補充できません";
			ConfirmPopupBody.text = res.header.errorMessage;
		}
	}

	/// <summary>
	/// Adds one item per distance target, showing only the first reward of each and its obtained
	/// mark, so each target needs at least one reward. The bar grows one cell per target: four
	/// targets with cellWidth 120 give width 480.
	/// </summary>
	private void JointCreateRewardListItem()
	{
		float barWidth = 0f;
		float cellWidth = RewardListContainer.GetComponent<UIGrid>().cellWidth;
		foreach (CompetitionQuestTargetDistanceModel target in _jointDataList[0].targetDistance)
		{
			GameObject listItem = NGUITools.AddChild(RewardListContainer, RewardListItemBase);
			Transform iconContainer = listItem.transform.FindChild("ItemIconContainer");
			UILabel rangeLabel = listItem.transform.FindChild("RangeText").GetComponent<UILabel>();
			GameObject icon = NGUITools.AddChild(iconContainer.gameObject, IconBase);
			ItemIconController iconController = icon.GetComponent<ItemIconController>();
			iconController.CategoryId = target.distanceItem[0].itemType;
			iconController.ObjectId = target.distanceItem[0].itemId;
			iconController.CardImg = target.distanceItem[0].unitImg;
			iconController.Init();
			if (target.distanceItem[0].wasObtained)
			{
				GameObject getIcon = listItem.transform.FindChild("GetIcon").gameObject;
				getIcon.SetActive(true);
			}
			rangeLabel.text = target.distance + "m";
			listItem.SetActive(true);
			barWidth += cellWidth;
		}
		RewardListContainer.GetComponent<UIGrid>().repositionNow = true;
		RewardListBar.width = (int)barWidth;
	}

	/// <summary>
	/// An itemType of 0 means there is no next reward; the icon then gets a fixed category and the
	/// label a completion message.
	/// </summary>
	private void JointCreateNextRewardItem()
	{
		CompetitionQuestDistanceItemModel mainDisplayItem = _jointDataList[0].mainDisplayItem;
		GameObject icon = NGUITools.AddChild(NextRewardIconContainer, IconBase);
		ItemIconController iconController = icon.GetComponent<ItemIconController>();
		if (mainDisplayItem.itemType != 0)
		{
			iconController.CategoryId = mainDisplayItem.itemType;
			iconController.ObjectId = mainDisplayItem.itemId;
			RemainingDistanceLabel.text = string.Empty;
		}
		else
		{
			iconController.CategoryId = 99;
			RemainingDistanceLabel.text = "全報酬獲得済み";
		}
		iconController.Init();
		NextRewardItemLabel.text = string.Empty;
	}

	/// <summary>
	/// When time reaches 00:00:00 a key is added and the time reset to 00:00:10: with 2 of 5 keys
	/// that gives 3 and a new countdown; with 4 of 5 it gives 5, so the count is clamped, the time
	/// zeroed and no countdown started.
	/// </summary>
	private void OnGateKeyRemainAction(string time)
	{
		if (time == "00:00:00")
		{
			_jointDataList[0].gateKeyRemainingTime = "00:00:10";
			int gateKeyCount = _jointDataList[0].userGateKey + 1;
			_jointDataList[0].userGateKey = gateKeyCount;
			DispGateKey(gateKeyCount);
		}
		else
		{
			_jointDataList[0].gateKeyRemainingTime = time;
		}
		if (_jointDataList[0].userGateKey >= _jointDataList[0].gateKeyMax)
		{
			_jointDataList[0].userGateKey = _jointDataList[0].gateKeyMax;
			_jointDataList[0].gateKeyRemainingTime = "00:00:00";
			GateKeyRemainTime.text = "00:00:00";
		}
		else
		{
			StartCoroutine(CountDownGateKeyRemainingTime(_jointDataList[0].gateKeyRemainingTime));
		}
	}

	private void OnHelpBtnClickedAction()
	{
		DiscriptionWindow.SetActive(true);
	}

	private void OnHelpCloseBtnClickedAction()
	{
		DiscriptionWindow.SetActive(false);
	}
}
