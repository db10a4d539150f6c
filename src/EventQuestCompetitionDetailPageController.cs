/*
 * Fills the competition version of the event quest detail page from the first
 * CompetitionQuestDataModel in DataBase: title, gate key cost, distance reward strip, best
 * distance, ranking and the next reward icon. OnEnable registers buttons again, points the base
 * class event hooks at this page's handlers and, when gate keys are below the cap, arms the base
 * timer. Gate key recovery is tracked locally by OnGateKeyRemainAction, while charging and the
 * friend ranking come from server requests.
 */
using System;
using UnityEngine;

public class EventQuestCompetitionDetailPageController : EventQuestDetailPageController {

    public GameObject DiscriptionWindow;
    public GameObject DiscriptionCloseBtn;

    public GameObject UIRoot;

    private NetUIController NetUI;

    /// <summary>
    /// Only element 0 is read in this class, so the array must hold at least one entry when the
    /// page is enabled.
    /// </summary>
    private CompetitionQuestDataModel[] _competitionDataList;

    private bool _eventEnd;
    /// <summary>
    /// Lets the gate key limit time be computed only on the first enable with keys below the cap;
    /// later enables keep the earlier gateKeyRemainTime.
    /// </summary>
    private bool _isGateKeyRemainTimeSet = true;

    void Awake()
    {
        // Turning UIRoot off and on again makes Unity send OnDisable and then OnEnable to its
        // active children.
        UIRoot.SetActive(false);
        UIRoot.SetActive(true);
    }

    // Use this for initialization
    void OnEnable()
    {
        SetAtlasTexture();
        // The timer stays off until the gate key check below finds that recovery is still running.
        this.timerReady = false;
        this.isWorking = true;
        this.RegistBtns();
        this.UnsetEventsAction();
        this.SetEventsAction();

        ShowUserStatus();
        DeleteRewardListObj();

        if (NetUI == null)
        {
            NetUI = FindObjectOfType<NetUIController>();
        }

        _competitionDataList = DataBase.Instance.GetModel<CompetitionQuestDataModel[]>();

        this.RegistUIButton(DiscriptionCloseBtn, "OnHelpCloseBtnClicked", UIButtonMessage.Trigger.OnClick);

        // The end date comes from the server string; a value DateTime.Parse cannot read throws and
        // stops the rest of OnEnable.
        this.questEndDate = System.DateTime.Parse(_competitionDataList[0].endDate);

        this.QuestTitleLabel.text = _competitionDataList[0].competitionQuestName;
        this.UseStaminaLabel.text = _competitionDataList[0].useGateKey.ToString();

        SetObtainedRewardItemCnt(_competitionDataList[0].targetDistance);
        CompetitionCreateRewardListItem();

        CreateMaxDistance(_competitionDataList[0].userDistance);
        CreateRanking(_competitionDataList[0].userRanking);

        CompetitionCreateNextRewardItem();
        
        //今の体力を計算する
        DispGateKey(_competitionDataList[0].userGateKey);
        this.GateKeyRemainTime.text = _competitionDataList[0].gateKeyRemainingTime;
        
        //体力が満タンでなかったら、体力情報を更新する
        if (_competitionDataList[0].userGateKey < _competitionDataList[0].gateKeyMax)
        {
            if (_isGateKeyRemainTimeSet)
            {
                // Turns the server's remaining-time string into an absolute limit time once.
                this.gateKeyRemainTime = TimerUtility.Instance.GetLimitDateTime(_competitionDataList[0].gateKeyRemainingTime);
                _isGateKeyRemainTimeSet = false;
            }

            // timerReady is set only when keys are below gateKeyMax; at the cap the label keeps
            // the server value and no countdown runs.
            this.timerReady = true;
        }

        // ランキングを取得する
        BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
        // The callback calls SetFriendRankingDisp even when the request fails; then
        // RealtimeRankingModel is not replaced, and whatever DataBase already holds is shown.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>("/realtime_ranking/get_ranking_friend_competition_quest?competition_quest_id=" + model.questId,
            (RealtimeRankingRes res) => {
                if (res.header.IsSuccess())                
                {
                    DataBase.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);
                }

                // フレンドランキング表示
                SetFriendRankingDisp();		       
		    }
		);
        APIManager.Instance.StartConnection(api);
    }

    private void SetEventsAction()
    {
        // These base class hooks send the charge, help and help-close actions to this subclass.
        this.OnChargeGateKeyEvent = OnChargeGatekeyAction;
        this.OnHelpBtnClickEvent = OnHelpBtnClickedAction;
        this.OnHelpCloseEvent = OnHelpCloseBtnClickedAction;
    }

    #region Battle setup action

    private void OnGoBtnClicked()
    {
        if (this._eventEnd) 
        {
            return;
        }

        // Loads the friend select page additively with no effect; nothing happens once _eventEnd
        // is set.
        PageSwitchManager.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(false));

    }

    #endregion

    #region Competition
    private void CompetitionCreateRewardListItem()
    {
        // The bar width is the sum of the cell widths: four targets with a cellWidth of 120 give
        // 480.
        var instant_w = 0f;
        var item_w = RewardListContainer.GetComponent<UIGrid>().cellWidth;

        foreach (var dataItem in _competitionDataList[0].targetDistance)
        {
            GameObject RewardItemInstant = NGUITools.AddChild(RewardListContainer, RewardListItemBase);
            Transform IconContainer = RewardItemInstant.transform.FindChild("ItemIconContainer");
            UILabel RangeLabel = RewardItemInstant.transform.FindChild("RangeText").GetComponent<UILabel>();

            GameObject itemIcon = NGUITools.AddChild(IconContainer.gameObject, IconBase);
            ItemIconController iic = itemIcon.GetComponent<ItemIconController>();
            // Only the first distanceItem of each target is shown, so each target needs at least
            // one.
            iic.CategoryId = dataItem.distanceItem[0].itemType;
            iic.ObjectId = dataItem.distanceItem[0].itemId;
            iic.CardImg = dataItem.distanceItem[0].unitImg;
            iic.Init();

            if (dataItem.distanceItem[0].wasObtained)
            {
                GameObject GetIcon = RewardItemInstant.transform.FindChild("GetIcon").gameObject;
                GetIcon.SetActive(true);
            }

            RangeLabel.text = dataItem.distance.ToString() + "m";

            RewardItemInstant.SetActive(true);

            instant_w += item_w;
        }
        RewardListContainer.GetComponent<UIGrid>().repositionNow = true;
        RewardListBar.width = (int)instant_w;
    }


    private void CompetitionCreateNextRewardItem()
    {
        CompetitionQuestDistanceItemModel model = _competitionDataList[0].mainDisplayItem;

        GameObject itemIcon = NGUITools.AddChild(NextRewardIconContainer, IconBase);
        ItemIconController iic = itemIcon.GetComponent<ItemIconController>();

        // An itemType of 0 in mainDisplayItem means there is no next reward, shown as all rewards
        // obtained.
        if (model.itemType != 0)
        {
            iic.CategoryId = model.itemType;
            iic.ObjectId = model.itemId;
            iic.CardImg = model.unitImg;
            this.RemainingDistanceLabel.text = string.Empty;
        }
        else
        {
            iic.CategoryId = 99; //架空のIDで、ユニット、アイテムどちらでもない時、-に戻す
            this.RemainingDistanceLabel.text = "全報酬獲得済み";
        }

        iic.Init();

        this.NextRewardItemLabel.text = string.Empty;
    }

    #endregion

    private void OnGateKeyRemainAction(String time)
    {
        // A countdown that reaches zero adds one gate key locally; for example, 4 of 5 keys
        // becomes 5, and the cap branch below ends the countdown.
        if (time == "00:00:00")
        {
            // この秒数は次の無料回復の時間まで加算が止まってしまうのを防ぐため
            _competitionDataList[0].gateKeyRemainingTime = "00:00:10";
            //体力を加算する
            int num = _competitionDataList[0].userGateKey + 1;
            _competitionDataList[0].userGateKey = num;
            DispGateKey(num);
        }
        else
        {
            _competitionDataList[0].gateKeyRemainingTime = time;
        }

        // At the cap the count is clamped and the countdown ends; otherwise a new
        // CountDownGateKeyRemainingTime coroutine starts from the stored time.
        if (_competitionDataList[0].userGateKey >= _competitionDataList[0].gateKeyMax)
        {
            _competitionDataList[0].userGateKey = _competitionDataList[0].gateKeyMax;
            _competitionDataList[0].gateKeyRemainingTime = "00:00:00";
            GateKeyRemainTime.text = "00:00:00";
        }
        else
        {
            StartCoroutine(this.CountDownGateKeyRemainingTime(_competitionDataList[0].gateKeyRemainingTime));
        }
    }

    private void OnChargeGatekeyAction()
    {
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<EmptyRes>("/competition/charge_gate_key", OnGateKeyCharged);
        APIManager.Instance.StartConnection(api);
    }

    private void OnGateKeyCharged(EmptyRes res)
    {
        // The popup switches to its result buttons whether or not the charge succeeded.
        ConfirmBtns1.SetActive(false);
        ConfirmBtns2.SetActive(true);

        // 使用成功の場合
        if (res.header.status == 6)
        {
            // Header status 6 is the success case here; the header's errorMessage supplies the
            // body text in both branches.
            ConfirmPopupTitle.text = "補充しました";
            ConfirmPopupBody.text = res.header.errorMessage;

            // 体力回復がmax値になっているので0にしておく
            this.GateKeyRemainTime.text = "00:00:00";
            // Keys are set to the max and the timer is stopped, since a full gauge needs no
            // recovery countdown.
            this.timerReady = false;
            int num = 0;
            num = _competitionDataList[0].gateKeyMax;
            _competitionDataList[0].userGateKey = num;
            DispGateKey(num);
        }
        else
        {
            ConfirmPopupTitle.text = "補充できません";
            ConfirmPopupBody.text = res.header.errorMessage;
        }
    }    

    #region 説明ボタン
    private void OnHelpBtnClickedAction()
    {
        DiscriptionWindow.SetActive(true);
    }

    private void OnHelpCloseBtnClickedAction()
    {
        DiscriptionWindow.SetActive(false);
    }
    #endregion

    void OnEnableWebView()
    {
        // Does nothing if OnEnable found no NetUIController in the scene.
        if (NetUI != null)
        {
            GameObject NetUIObj = NetUI.SetNetUIActive (NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController webviewUI = NetUIObj.GetComponent<WebviewUIController> ();
            webviewUI.SetTitleLabel ("イベント情報");
            // Loads the help page under APIConfig.WEB_SERVER_URL into the webview.
            WebviewLoader.LoadURL (APIConfig.WEB_SERVER_URL + "/help");
        }
    }
}
