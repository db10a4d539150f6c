/*
 * Shows one daily quest's difficulty list with the player's rank and stamina, and checks stamina
 * before a battle can start. OnEnable reads the user and day-quest models from DataBase, clears
 * old rows under Grid and clones BannerInfo once per difficulty. Update then runs a local stamina
 * recovery countdown and refreshes the remaining-time label every half second. Clicking a row
 * either opens the shared caution popup or writes the quest and difficulty into
 * BattleSelectedModel and switches to the friend select page. While the popup is open, camera
 * input is limited to the popup layer and the back button is off until the cancel handler turns
 * both back.
 */
using System;
using UnityEngine;



public class DailyQuestDetailPageController : UIControllerBase
{
    /// <summary>
    /// The eventReceiverMask of this UICamera is switched between the 2dPOPUP layer and Default as
    /// the caution popup opens and closes.
    /// </summary>
    public UICamera camera;

    public UILabel RankLabel;
    public UISlider RankSlider;
    public UILabel APLabel;
    public UILabel LabelApTime;
    public UISlider APSlider;
    public UILabel LabelRankDetail;

    public UILabel QuestTitle;
    public UILabel RemainTime;
    public GameObject ScrollPanel;
    public GameObject Grid;
    public UIGrid UIGrid;
    public GameObject BannerInfo;
    public GameObject BackBtn;
    /// <summary>
    /// Seconds counted toward the next stamina recovery; OnEnable seeds it from
    /// userData.elapsedSecond, and it goes back to zero each time a recovery is applied.
    /// </summary>
    private float StaminaUpdateTimer;
    /// <summary>
    /// Throttle for Update: the stamina and remaining-time labels are redrawn only after
    /// StaminaTimer passes this many seconds.
    /// </summary>
    private float StaminaUpdateInterval = 0.5f;
    private float StaminaTimer;
    /// <summary>
    /// Copied from DayQuestDataModel and written into BattleSelectedModel.questId when a difficulty
    /// row is chosen.
    /// </summary>
    public int _dayQuestId;
    /// <summary>
    /// Time string parsed for the remaining-time label; it is the end of the current day unless the
    /// quest type is 8, in which case the model's endDate is used.
    /// </summary>
    private string _questEndDate;
    /// <summary>
    /// Loaded by ShowUserStatus and shared by the stamina ticker, the popups and the purchase
    /// callback; stamina changes are written straight into this model.
    /// </summary>
    private UserDataModel userData { get; set; }
    private float StaminaIntervalSecond;

    #region Behaviour popups
    public GameObject CountionPopup;
    public UILabel PopupTitleLabel;
    public UILabel PopupMessLabel;

    // Stamina popup buttons
    public GameObject Error1BtnContainer;
    public GameObject Error1OkBtn;
    public GameObject Error1CancelBtn;

    public GameObject Error2BtnContainer;
    public GameObject Error2CancelBtn;

    public GameObject Error3BtnContainer;
    public GameObject Error3OkBtn;
    public GameObject Error3CancelBtn;

    public GameObject Error4BtnContainer;
    public GameObject Error4OkBtn;

    #endregion

    /// <summary>
    /// BannerInfo is registered as the template before OnEnable clones it, and OnBannerInfoClicked
    /// reads the controller from whichever clone sent the click. Error4OkBtn shares the cancel
    /// handler, so confirming the max-stamina notice only closes the popup.
    /// </summary>
    void Awake()
    {
        if (BackBtn != null)
        {
            RegistUIButton(BackBtn, "OnBackBtnClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (BannerInfo != null)
        {
            RegistUIButtonWithoutDelay(BannerInfo, "OnBannerInfoClicked", UIButtonMessage.Trigger.OnClick, 0);
        }
        if (Error1OkBtn != null)
        {
            RegistUIButton(Error1OkBtn, "OnError1OkBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (Error3OkBtn != null)
        {
            RegistUIButton(Error3OkBtn, "OnError1ShopBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (Error1CancelBtn != null)
        {
            RegistUIButton(Error1CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (Error2CancelBtn != null)
        {
            RegistUIButton(Error2CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (Error3CancelBtn != null)
        {
            RegistUIButton(Error3CancelBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (Error4OkBtn != null)
        {
            RegistUIButton(Error4OkBtn, "OnErrorCancelBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    public void OnEnable()
    {
        // ShowUserStatus has to run first because it loads userData, which the stamina setup at
        // the end of this method reads.
        ShowUserStatus();
        // Removes rows left from an earlier enable so that coming back to the page does not list
        // difficulties twice.
        DestroyBannerInfo();

        DayQuestDataModel boardGameDataModel = DataBase.Instance.GetModel<DayQuestDataModel>();
        _dayQuestId = boardGameDataModel.dayQuestId;
        QuestTitle.text = boardGameDataModel.dayQuestName;
        _questEndDate = "23:59:59";
        if (boardGameDataModel.dayQuestType == 8)
        {
            _questEndDate = boardGameDataModel.endDate;
        }
        // The default is a time-only string, and DateTime.Parse puts it on today's date, so the
        // countdown targets today's 23:59:59.
        RemainTime.text = TimerUtility.Instance.GetRemainDayOrTime(DateTime.Parse(_questEndDate));

        foreach (DayQuestDifficultyModel diffModel in boardGameDataModel.difficulties)
        {
            // Each clone gets its own controller, which is filled and initialised before the clone
            // is shown; the template itself is not changed here.
            GameObject prefab = NGUITools.AddChild(Grid, BannerInfo);
            DailyQuestDetailBannerInfoBaseController controller =
                prefab.GetComponent<DailyQuestDetailBannerInfoBaseController>();
            controller.questTitleName = boardGameDataModel.dayQuestName;
            controller.model = diffModel;
            controller.Init();
            prefab.SetActive(true);
        }

        UIGrid.repositionNow = true;
        // The spring is started only when the scroll panel has no SpringPanel yet; it pulls the
        // panel toward local position (0, 71, 0) at strength 50.
        if (ScrollPanel.GetComponent<SpringPanel>() == null)
        {
            SpringPanel.Begin(this.ScrollPanel, new Vector3(0f, 71f, 0f), 50f);
        }

        SetAtlasTexture();

        // Starting the counter at elapsedSecond continues from the server's elapsed time: with an
        // interval of 300 and 120 elapsed, the label shows 3:00 left instead of 5:00.
        StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
        StaminaUpdateTimer = userData.elapsedSecond;
    }

    void Update()
    {
        // StaminaUpdateTimer grows every frame so recovery timing stays precise, while
        // StaminaTimer only decides how often the labels are redrawn.
        StaminaUpdateTimer += Time.deltaTime;
        StaminaTimer += Time.deltaTime;
        if (StaminaTimer > StaminaUpdateInterval)
        {
            UpdateStamina();
            if (_questEndDate != null)
            {
                RemainTime.text = TimerUtility.Instance.GetRemainDayOrTime(DateTime.Parse(_questEndDate));
            }
            StaminaTimer = 0.0f;
        }
    }

    private void UpdateStamina()
    {
        // At or above the cap the countdown label is hidden and no recovery is added.
        if (userData.stamina < userData.staminaMax)
        {
            this.LabelApTime.gameObject.SetActive(true);

            // One recovery step is added per elapsed interval; any time beyond the interval is
            // dropped when the timer resets.
            if (StaminaUpdateTimer > StaminaIntervalSecond)
            {
                userData.stamina += userData.staminaRecoveryVal;
                StaminaUpdateTimer = 0.0f;
            }

            // Cut to whole seconds: an interval of 300 and a timer of 120.4 give 179, shown as あと
            // 2:59.
            int remainTime = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            TimeSpan time = new TimeSpan(0, 0, remainTime);
            LabelApTime.text = string.Format("あと {0}:{1:D2}", time.Minutes, time.Seconds);
        }
        else
        {
            this.LabelApTime.gameObject.SetActive(false);
        }
        APLabel.text = string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax);
        APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
    }

    private void ShowUserStatus()
    {
        userData = DataBase.Instance.GetModel<UserDataModel>();
        if (userData != null)
        {
            this.LabelApTime.gameObject.SetActive(false);
            APLabel.text = string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax);
            RankLabel.text = string.Format("Rank:[ffd11b]{0}[-]", userData.level);
            APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
            // Progress within the current rank: exp 1500, accumExp 1200 and nextExp 600 give
            // 300/600 = 0.5 and the label 300/600.
            RankSlider.value = (float)(userData.exp - userData.playerParameterMst.accumExp) / (float)userData.playerParameterMst.nextExp;
            LabelRankDetail.text = string.Format("{0}/{1}", userData.exp - userData.playerParameterMst.accumExp, userData.playerParameterMst.nextExp);
        }
    }

    private void DestroyBannerInfo()
    {
        // Every child except the template is destroyed, so BannerInfo can sit under Grid and be
        // reused. Destroy takes effect at the end of the frame, so the old rows still exist while
        // OnEnable adds the new ones.
        foreach (Transform child in Grid.transform)
        {
            if (child.gameObject != BannerInfo)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    void OnBannerInfoClicked(GameObject sender)
    {
        DailyQuestDetailBannerInfoBaseController controller = sender.GetComponent<DailyQuestDetailBannerInfoBaseController>();
        // Order matters: a cost above staminaMax can never be paid, so the max-stamina notice is
        // shown instead of the refill offer.
        if (controller.model.useStamina > userData.staminaMax)
        {
            ShowMaxStaminaNotEnough();
            return;
        }

        if (controller.model.useStamina > userData.stamina)
        {
            ShowBuyEnergyWindow();
            return;
        } 

        if (controller != null)
        {
            // The chosen quest and difficulty reach the friend select page through the shared
            // BattleSelectedModel.
            BattleSelectedModel selectedData = BattleSelectedModel.Get();
            selectedData.questId = _dayQuestId;
            selectedData.questStepId = controller.model.dayQuestDifficulty;
            PageSwitchManager.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new FriendSelectPretask(false));
        }
    }

    void OnBackBtnClicked()
    {
        PageSwitchManager.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EventQuestTopPagePretask(), null);
    }

    /*
     * 返り値はx日、y時間、z分後の後の文字列
     */
    public string CalcRemainingTimeStr(string lastTimeStr)
    {
        string remainingTimeStr = string.Empty;

        // A time-only input such as "23:59:59" is placed on today's date.
        DateTime lastDateTime = DateTime.Parse(lastTimeStr);

        // nowTime取得
        DateTime nowTime = DateTime.Now;
        // "HH:mm:ss"　のフォーマットへ変換
        string nowTimeStr = nowTime.ToString("T");
        // date型へ変換
        DateTime nowDateTime = DateTime.Parse(nowTimeStr);


        // 残り時間計算
        TimeSpan elapsedTime;
        // Both values carry today's date, so only the times of day are compared: 23:59:59 minus
        // 22:30:10 gives 1:29:49.
        elapsedTime = lastDateTime - nowDateTime;

        int day = elapsedTime.Days;
        int hour = elapsedTime.Hours;
        int minute = elapsedTime.Minutes;
        int second = elapsedTime.Seconds;

        // 日数、時間、分、秒、4桁
        if (minute == 59)
        {
            // Minutes are shown as minute + 1, which rounds them up, so 0:59:30 becomes 1時間0分
            // instead of 0時間60分.
            minute = -1;
            hour++;
        }

        if (day > 0)
        {
            // あと？日
            remainingTimeStr = "あと" + day + "日";
        }
        else if (hour > 0)
        {
            // あと？時間？分
            remainingTimeStr = hour.ToString() + "時間" + (minute + 1).ToString() + "分";
        }
        else if (minute > 0)
        {
            // あと？分
            remainingTimeStr = (minute + 1).ToString() + "分";
        }
        else if (second > 0)
        {
            // Under a minute left, but more than zero, is rounded up to one minute.
            remainingTimeStr = "1分";
        }
        else
        {
            // When the remaining time is zero or negative, the result is an empty string.
            remainingTimeStr = string.Empty;
        }

        return remainingTimeStr;
    }
    #region Popups
    // Pop up when we don't have enough energy to recover.
    private void ShowMaxStaminaNotEnough()
    {
        PopupTitleLabel.text = "最大体力が不足しています";
        PopupMessLabel.text = "最大体力が足りません。" + System.Environment.NewLine + "最大体力はユーザーランクを" + System.Environment.NewLine + "上げることで上昇します。";

        // Only the popup layer receives input while the popup is shown, and the footer is set to
        // Config.LAYER_DEFAULT; OnErrorCancelBtnClicked undoes both changes.
        camera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        BackBtn.GetComponent<UIButton>().isEnabled = false;
        BackBtn.GetComponent<BoxCollider>().enabled = false;
        // Hide and Show btn
        this.Error4BtnContainer.SetActive(true);
        this.CountionPopup.SetActive(true);
    }
    
    private void ShowBuyEnergyWindow()
    {
        PopupTitleLabel.text = "体力が不足しています";
        // The refill offer costs one stone and shows the current userData.coin count in red.
        PopupMessLabel.text = "召喚石を" + "1" + "個使用して" + System.Environment.NewLine + "体力を全回復できます。" + System.Environment.NewLine + "召喚石所持数：[ff0000]" + userData.coin + "[-]" + "個";

        camera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        BackBtn.GetComponent<UIButton>().isEnabled = false;
        BackBtn.GetComponent<BoxCollider>().enabled = false;
        // Hide and Show btn
        this.Error1BtnContainer.SetActive(true);
        this.CountionPopup.SetActive(true);
    }    

    

    /// <summary>
    /// Shared close path for every popup variant: it hides all four button containers so that the
    /// next popup shows only the one it turns on, then gives input back to Default and the footer.
    /// </summary>
    private void OnErrorCancelBtnClicked()
    {
        // Hide and Show btn
        this.Error1BtnContainer.SetActive(false);
        this.Error2BtnContainer.SetActive(false);
        this.Error3BtnContainer.SetActive(false);        
        this.Error4BtnContainer.SetActive(false);

        // PopUp ディレクター非表示
        BackBtn.GetComponent<UIButton>().isEnabled = true;
        BackBtn.GetComponent<BoxCollider>().enabled = true;
        this.CountionPopup.SetActive(false);
        camera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

    }    

    // Stamina popup btns

    private void OnError1OkBtnClicked()
    {
        // With coins, the endpoint depends on BattleSelectedModel.battleType; any other battle
        // type leaves API empty, so no request is sent and the popup stays open.
        if (userData.coin > 0)
        {
            BattleSelectedModel battleData = DataBase.Instance.GetModel<BattleSelectedModel>();
            string API = string.Empty;
            switch (battleData.battleType)
            {
                case BattleType.CompetitionQuest:
                    API = "/competition/charge_gate_key";
                    break;
                case BattleType.PlayerEventQuestStamina:                    
                    API = "/shop/recovery_stamina";
                    break;
                case BattleType.PlayerEventQuestPower:
                    API = "/competition/charge_gate_key";
                    break;
            }

            if (API != string.Empty)
            {
                MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>(API, OnReceiveStaminaRec);
                APIManager.Instance.StartConnection(api);
            }
        }
        else
        {
            // Hide and Show btn
            this.Error1BtnContainer.SetActive(false);
            // Without coins the same popup turns into the shop prompt, whose OK button leads to
            // OnError1ShopBtnClicked.
            this.Error3BtnContainer.SetActive(true);

            PopupTitleLabel.text = "召喚石購入";
            PopupMessLabel.text = "召喚石を所持していません。" + System.Environment.NewLine + "購入画面へ移動しますか？";
        }
    }    

    private void OnError1ShopBtnClicked()
    {
        // Switch page to ShopTop Page
        PageSwitchManager.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask());        
    }


    // callback
    public void OnReceiveStaminaRec(StaminaRecRsltRes res)
    {
        // The result is shown in the same popup with the cancel-only container, whether the
        // request succeeded or failed.
        this.Error1BtnContainer.SetActive(false);
        this.Error2BtnContainer.SetActive(true);

        PopupTitleLabel.text = "回復結果";

        if (res.header.IsSuccess())
        {
            // Stamina is taken from the server's afterStamina instead of being set to the max
            // locally.
            userData.stamina = res.staminaRecRslt.afterStamina;
            APLabel.text = string.Format("体力:[ffd11b]{0}[-]/{1}", userData.stamina, userData.staminaMax);
            APSlider.value = (float)userData.stamina / (float)userData.staminaMax;
            PopupMessLabel.text = "体力を全回復しました。";
            
            // --- PUSH NOTIFICATION SET HERE --- 
            if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina) {
                // Schedules a notification with the missing amount, staminaMax - afterStamina;
                // when stamina is full, the pending notification is removed instead.
                LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
            } else {
                LocalNotificationUtility.RemoveStaminaNotification();
            }
            
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            PopupMessLabel.text = res.header.errorMessage;
            
        }        
    }    
    
    #endregion

}
