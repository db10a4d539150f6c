using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;
using UIControllerBaseWithBanners;

#region differences using version
#if FACEBOOK_1_13 || FACEBOOK_2_0
using Facebook.MiniJSON;
#else
#endif
#endregion

public class HomePageController : UIControllerBase
{
    public UICamera NGUICamera;
    public GameObject PresentButton;
    public GameObject GoQuestButton;
    public GameObject WorldBgParent;
    public GameObject WorldDetailParent;
    public GameObject InfoButton;
    public GameObject PlayerButton;
    public GameObject PentaButton;
    public GameObject MissionButton;
    public GameObject MiddleButton;
    public GameObject Header;

    int SpringPanelStrength = 24;

    // partner window
    public GameObject PartnerBonusWindow;
    public GameObject PartnerBonusOKButton;
    public UILabel BattleNumLabel;
    public UILabel PointNumLabel;

    public UILabel LabelHomeSerif;
    public UITexture TextureChara;
    public UILabel LabelRank;
    public UILabel LabelRankDetail;
    public UILabel LabelAp;
    public UILabel LabelApTime;
    public UILabel LabelName;
    public UILabel LabelStones;
    public UILabel LabelInfo;
    public UILabel LabelStartInfo;
    public GameObject BubblePresent;
    public GameObject BubblePentagram;
    public GameObject BubbleMission;
    public GameObject RankProgressBar;
    public GameObject StaminaProgressBar;
    public GameObject BannerContainer;
    public GameObject BannerGrid;
    public GameObject BannerArrowLeft;
    public GameObject BannerArrowRight;
    bool bannerMoving = false;
    float previousBannerX = 0;

    public GameObject EventBannerBase;
    private string CenterEventBannerText;
    private string CenterEventLinkPage;

    private int CenterEventQuestId;
    private int CenterEventAreaId;
    private int CenterEventFieldId;
    private int CenterEventWorldId;

    public NetUIController NetUICon;

    // ランキング受け取りポップアップ
    public GameObject GetRankingRewardPopup;
    public UILabel GetRankingRewardLabel;
    public GameObject GetRankingRewardOkBtn;
    public GameObject GetRankingRewardPresentBoxBtn;

    bool _init = false;
    float time = 0.0f;
    HomeDataModel model;
    FieldSummaryModel currentFieldModel;
    Dictionary<int, string> idWorldDic = new Dictionary<int, string>();
    Action GoQuestOrEventCb;

    UserDataModel userDataModel;
    private float StaminaTimer = 0.0f;
    private float StaminaUpdateTimer = 0.0f;
    private float StaminaIntervalSecond = 0.0f;
    float StaminaUpdateInterval = 0.5f;

    [Serializable]
    public class CompetitionRanking
    {
        public bool isEventRank = false;
        public GameObject   popup;
        public UIGradientLabel    title;
        public GameObject   rankBase;
        public UIGrid       rankGrid;
        public GameObject   closeButton;
    }

    public CompetitionRanking competitionRanking;
    public CompetitionRanking competitionEventRanking;

    void Awake()
    {
        if (PresentButton != null) {
            RegistUIButton(PresentButton, "OnPresentButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (GoQuestButton != null) {
            RegistUIButton(GoQuestButton, "OnGoQuestOrEvent", UIButtonMessage.Trigger.OnClick, 0.5f, "push02");
        }
        if (InfoButton != null) {
            RegistUIButton(InfoButton, "OnInfoButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (PlayerButton != null) {
            RegistUIButton(PlayerButton, "OnPlayerButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (PartnerBonusOKButton != null) {
            RegistUIButton(PartnerBonusOKButton, "OnPartnerBonusOKButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (PentaButton != null) {
            if (TutorialManager.CanOpenPentagram()) {
                PentaButton.SetActive(true);
                RegistUIButton(PentaButton, "OnPentaButtonClicked", UIButtonMessage.Trigger.OnClick);
                PentaButton.GetComponentInChildren<UISprite>().color = Color.white;
            }
            else
            {
                PentaButton.SetActive(false);
            }
        }
        if (GetRankingRewardOkBtn != null) {
            RegistUIButton(GetRankingRewardOkBtn, "OnGetRankingRewardOkBtnClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (GetRankingRewardPresentBoxBtn != null) {
            RegistUIButton(GetRankingRewardPresentBoxBtn, "OnGetRankingRewardPresentBoxBtnClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (competitionRanking.closeButton != null) {
            RegistUIButton(competitionRanking.closeButton, "OnCompetitionRankPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (competitionEventRanking.closeButton != null) {
            RegistUIButton(competitionEventRanking.closeButton, "OnCompetitionRankPopupCloseBtnClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (MissionButton != null)
        {
            RegistUIButton(MissionButton, "OnMissionButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
        GoQuestOrEventCb = OnGoQuestButtonClicked;
    }

    void initBanner()
    {
        BannerInfoModel[] bannerInfoList = Singleton<DataBase>.Instance.GetModel<BannerInfoModel[]>();
        foreach (Transform tmpChild in BannerGrid.transform)
        {
            Destroy(tmpChild.gameObject);
        }
        int initializedCount = 0;
        foreach (BannerInfoModel bannerInfo in bannerInfoList)
        {
            if (bannerInfo.type != 0 && bannerInfo.type != 3)
            {
                continue;
            }

            TextureModel textureModel = TextureListModel.GetTextureModel("banner", bannerInfo.img);
            if (textureModel == null)
            {
                continue;
            }
            GameObject bannerObject = NGUITools.AddChild(BannerGrid, EventBannerBase);
            bannerObject.collider.enabled = true;
            bannerObject.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = textureModel.Texture;
            bannerObject.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1.0f;
            bannerObject.transform.FindChild("bg").gameObject.SetActive(true);
            bannerObject.AddComponent<UIDragPanelContents>();
            this.SetBannerButtonName(bannerObject, bannerInfo);
            RegistUIButton(bannerObject, "OnEventBannerClicked", UIButtonMessage.Trigger.OnClick);
            RegistUIButtonAdditive(bannerObject, "OnBannerPress", UIButtonMessage.Trigger.OnPress, 0.0f);
            RegistUIButtonAdditive(bannerObject, "OnBannerRelease", UIButtonMessage.Trigger.OnRelease, 0.0f);
            initializedCount++;
        }
        GameObject bannerCantainer = BannerGrid.transform.parent.gameObject;
        bannerCantainer.SetActive(initializedCount > 0);

        BannerArrowRight.SetActive(initializedCount > 1);
        BannerArrowLeft.SetActive(initializedCount > 1);

        bannerCantainer.GetComponent<UIDraggablePanel>().enabled = (initializedCount > 1);
        BannerGrid.gameObject.GetComponent<UIGrid>().repositionNow = true;
    }

    void OnEventBannerClickedCb()
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "events/event_quest_top_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new EventQuestTopPagePretask()
           );
    }

    void OnCenterEventBannerClicked()
    {
        string page_name = CenterEventLinkPage;
        if (page_name == "home_page")
        {
            return;
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }

        if (page_name == "quest_selection_page")
        {
            BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
            battleSelectedModel.areaId = this.CenterEventAreaId;
            battleSelectedModel.fieldId = this.CenterEventFieldId;
            battleSelectedModel.worldId = this.CenterEventWorldId;
            battleSelectedModel.questId = this.CenterEventQuestId;
            battleSelectedModel.IsBanner = true;
        }

        ConnectionTask preTask = PretaskUtility.getPagePretask(page_name);
        if (preTask != null)
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                    page_name,
                    PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Clean,
                    preTask
                    );
        }
        else
        {
            this.SwitchToSummonPage(page_name);
        }
        return;

    }
    IEnumerator ToBanner(GameObject sender)
    {
        yield return new WaitForSeconds(0.2f);
        BannerInfoModel bannerModel = this.GetBannerModelFromButton(sender);
        string page_name = bannerModel.link;
        if (page_name == "quest_selection_page")
        {
            BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
            battleSelectedModel.areaId = bannerModel.areaId;
            battleSelectedModel.fieldId = bannerModel.fieldId;
            battleSelectedModel.worldId = bannerModel.worldId;
            battleSelectedModel.questId = bannerModel.questId;
            battleSelectedModel.IsBanner = true;
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }
        ConnectionTask preTask = PretaskUtility.getPagePretask(page_name);
        if (preTask != null)
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                   page_name,
                   PageSwitchManager.Effect.Loading,
                   PageSwitchManager.LoadType.Clean,
                   preTask
                   );
        }
        else
        {
            this.SwitchToSummonPage(page_name);
        }
        StartCoroutine(hideAll());
    }


    void OnEventBannerClicked(GameObject sender)
    {
        BannerInfoModel bannerModel = this.GetBannerModelFromButton(sender);
        if (bannerModel == null)
        {
            return;
        }
        string link = bannerModel.link;
        if (link == "home_page")
        {
            return;
        }
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
        StartCoroutine(ToBanner(sender));
        return;
    }

    public void OnBannerPress(GameObject sender)
    {
        time = 0.0f;
        bannerMoving = true;
        return;
    }

    public void OnBannerRelease(GameObject sender)
    {
        time = 0.0f;
        bannerMoving = false;
        return;
    }

    void OnEnable()
    {
        PartyRuntimeModel partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
        if (partyRuntimeModel)
        {
            DataBase.Instance.SetModel<PartyRuntimeModel>(null);
        }
        Singleton<DataBase>.Instance.DeleteModel<PageHistoryRuntimeModel>();
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_DEFAULT | 1 << Config.LAYER_2DPOPUP);
        }
        SetAtlasTexture();
        initBanner();
        if (!_init)
        {
            Init();
        }

        StaminaIntervalSecond = userDataModel.staminaRecoveryIntervalSec;
        StaminaUpdateTimer = userDataModel.elapsedSecond;

        uiAppears();
    }

    void UpdateStamina()
    {
        if (userDataModel.stamina < userDataModel.staminaMax)
        {
            LabelApTime.gameObject.SetActive(true);
            if (StaminaUpdateTimer > StaminaIntervalSecond)
            {
                userDataModel.stamina += userDataModel.staminaRecoveryVal;
                StaminaUpdateTimer = 0;
            }
            int staminaRecSec = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
            TimeSpan t = new TimeSpan(0, 0, staminaRecSec);
            LabelApTime.text = string.Format("あと {0}:{1:D2}", t.Minutes, t.Seconds);
        }
        else
        {
            LabelApTime.gameObject.SetActive(false);
        }
        LabelAp.text = string.Format("体力:[FFD426]{0}[-]/{1}", userDataModel.stamina, model.staminaMax);

        float stamina_rate = (float)userDataModel.stamina / (float)userDataModel.staminaMax;
        StaminaProgressBar.GetComponent<UISlider>().value = stamina_rate;
    }

    void Start()
    {
        if (NetUICon == null)
        {
            NetUICon = FindObjectOfType<NetUIController>();
        }
    }

    void OnDisable()
    {
        _init = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (bannerMoving)
        {
            time = 0.0f;
        }
        else if (time > 5.0f)
        {
            time = 0.0f;
            this.scrollBanner(1);
        }
        else
        {
            time += Time.deltaTime;
        }

        StaminaUpdateTimer += Time.deltaTime;

        //スタミナタイマーの更新
        StaminaTimer += Time.deltaTime;
        if (StaminaTimer > StaminaUpdateInterval)
        {
            UpdateStamina();
            StaminaTimer = 0.0f;
        }
    }

    public void OnBannerArrowLeftClicked()
    {
        this.scrollBanner(-1);
        this.time = 0.0f;
    }

    public void OnBannerArrowRightClicked()
    {
        this.scrollBanner(1);
        this.time = 0.0f;
    }

    /*
     * offset: -1 で前へ、１で次へ
     */
    private void scrollBanner(int offset)
    {
        GameObject bannerContainer = BannerGrid.transform.parent.gameObject;
        SelectorPanel bannerPanel = bannerContainer.GetComponent<SelectorPanel>();
        int tgtBannerIdx = bannerPanel.Index + offset;

        if (tgtBannerIdx < 0)
        {
            tgtBannerIdx = BannerGrid.transform.childCount - 1;
        }
        else if (tgtBannerIdx >= BannerGrid.transform.childCount)
        {
            tgtBannerIdx = 0;
        }
        bannerPanel.GoIndex(tgtBannerIdx, false);
    }

    public void OnPresentButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "present_box_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new PresentBoxPagePretask()
               );
    }

    public void OnPlayerButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "menu_playerinfo_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new MenuPlayerinfoPagePretask(false, 0)
                );
    }

    public void OnPentaButtonClicked()
    {
        PentagramPageController.PageSettings = 2;
        PentagramPageController.pentagramBGMToPlay = 0;
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "pentagram_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new PentagramPagePretask()
               );
    }

    public void OnMissionButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "mission_top_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new MissionTopPagePretask()
               );
    }

    public void OnGoQuestOrEvent()
    {
        if (GoQuestOrEventCb != null)
        {
            GoQuestOrEventCb();
        }
    }

    public void OnGoQuestButtonClicked()
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }
        BattleSelectedModel model = BattleSelectedModel.Get();
        if (currentFieldModel == null)
        {
            model.worldId = 1;
            model.fieldId = 1;
        }
        else
        {
            if (currentFieldModel.fieldId == 1)
            {
                model.worldId = 1;
            }
            else
            {
                model.worldId = 0;
            }
            model.fieldId = currentFieldModel.fieldId;
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                "area_page",
                PageSwitchManager.Effect.Loading,
                PageSwitchManager.LoadType.Clean,
                new AreaPagePretask(model.fieldId, model.worldId, false)
               );
    }

    public void OnInfoButtonClicked()
    {
        if (NetUICon != null && NGUICamera != null)
        {
            GameObject obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController ctr = obj.GetComponent<WebviewUIController>();
            ctr.SetFrameActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            ctr.CloseCallback = delegate ()
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                var apiRequest = MsgPackDataAPI.CreateConnection<HomeDataRes>(
                        "/home/getInfoNews/",
                        OnReceiveInfoNews
                    );
                Singleton<APIManager>.Instance.StartConnection(apiRequest);
                this.RefreshPresentNum();
            };
            ctr.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
            WebviewLoader loader = ctr.GetComponent<WebviewLoader>();
            loader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
        }
    }

    public void OnReceiveInfoNews(HomeDataRes res)
    {
        if (res.header.IsSuccess())
        {
            if (res.homeData.infoNewNum == 0)
            {
                LabelInfo.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                LabelInfo.transform.parent.gameObject.SetActive(true);
                LabelInfo.text = Mathf.Clamp(res.homeData.infoNewNum, 1, 999).ToString();
            }
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    public void OpenInfoPageAfterLoginBonus()
    {
        LoginBonusResultModel model = DataBase.Instance.GetModel<LoginBonusResultModel>();
        if (model != null)
        {
            model.processed = true;
        }

        if (NetUICon != null && NGUICamera != null)
        {
            GameObject obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController ctr = obj.GetComponent<WebviewUIController>();
            ctr.SetFrameActive(true);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            ctr.CloseCallback = delegate ()
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                var apiRequest = MsgPackDataAPI.CreateConnection<HomeDataRes>(
                        "/home/getInfoNews/",
                        OnReceiveInfoNews
                    );
                Singleton<APIManager>.Instance.StartConnection(apiRequest);
                this.RefreshPresentNum();
                // コネクション完了を待たない！
                this.CheckPartnerBonus();
            };
            ctr.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
            WebviewLoader loader = ctr.GetComponent<WebviewLoader>();
            loader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
        }
    }

    public void RegistRotationPanelContent(int field_id)
    {
        string tmp_str = string.Empty;
        if (!idWorldDic.TryGetValue(field_id, out tmp_str))
        {
            idWorldDic.Add(field_id, "world_" + field_id);
        }
    }

    public void OnRotationPanelContentSelected(GameObject sender)
    {
        FieldIconBaseController icon = sender.GetComponent<FieldIconBaseController>();
        if (icon == null)
        {
            return;
        }
        FieldSummaryModel fieldModel = DataBase.Instance.FindModel<FieldSummaryModel>(m => m.fieldId == icon.FieldId);
        OnRotationPanelSelected(fieldModel);
    }

    public void OnRotationPanelSelected(FieldSummaryModel fieldModel)
    {
        if (fieldModel == null)
        {
            return;
        }
        int fieldId = fieldModel.fieldId;
        if (fieldId == world_previous_id)
        {
            // 前回と同じは再生しない
            return;
        }
        int tmp_previous_world_id = world_previous_id;
        world_previous_id = fieldId;
        if (fieldModel.isCompetition)
        {
            LabelStartInfo.text = string.Empty;
            GoQuestOrEventCb = delegate()
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                        "events/event_quest_detail_page",
                        PageSwitchManager.Effect.Loading,
                        PageSwitchManager.LoadType.Clean,
                        new EventQuestDetailPagePretask()
                    );
            };
        }
        else if (!fieldModel.isEvent)
        {

            LabelStartInfo.text = string.Format("未攻略クエスト数 [FFD426]{0}[-]", fieldModel.questNum);
            GoQuestOrEventCb = OnGoQuestButtonClicked;
        } else
        {
            LabelStartInfo.text = this.CenterEventBannerText;
            GoQuestOrEventCb = OnEventBannerClickedCb;
        }
        this.currentFieldModel = fieldModel;
        //-----
        string tmp_str_id = string.Empty;
        if (!idWorldDic.TryGetValue(fieldId, out tmp_str_id))
        {
            return;
        }
        if (WorldBgParent != null )
        {
            foreach (Transform tmpChild in WorldBgParent.transform)
            {
                if (tmpChild.name == tmp_str_id)
                { // フェードイン
                    TweenAlpha ta = tmpChild.GetComponent<TweenAlpha>();
                    if (ta == null)
                    {
                        continue;
                    }
                    ta = UITweener.Begin<TweenAlpha>(tmpChild.gameObject, ta.duration);
                    ta.from = 0;
                    ta.to = 1;
                    ta.delay = 0;
                    ta.Play();
                    TweenPosition tp = tmpChild.GetComponent<TweenPosition>();
                    if (tp == null)
                    {
                        continue;
                    }
                    AnimationCurve curv = tp.animationCurve;
                    tp = UITweener.Begin<TweenPosition>(tmpChild.gameObject, tp.duration);
                    tp.animationCurve = curv;
                    tp.Play();
                }
                else if (0 <= tmp_previous_world_id && tmpChild.name == idWorldDic[tmp_previous_world_id])
                { // フェードアウト
                    TweenAlpha ta = tmpChild.GetComponent<TweenAlpha>();
                    if (ta == null)
                    {
                        continue;
                    }
                    ta = UITweener.Begin<TweenAlpha>(tmpChild.gameObject, ta.duration);
                    ta.from = 1;
                    ta.to = 0;
                    ta.delay = 0;
                    ta.Play();
                }
                else
                {
                    tmpChild.GetComponent<UITexture>().alpha = 0;
                }
            }
        }
        if (WorldDetailParent != null)
        {
            foreach (Transform tmpChild in WorldDetailParent.transform)
            {
                if (tmpChild.name == tmp_str_id)
                {
                    tmpChild.gameObject.SetActive(true);
                    Transform child_bg = tmpChild.FindChild("Sprite_BG");
                    if (child_bg != null)
                    {
                        TweenPosition tp = child_bg.GetComponent<TweenPosition>();
                        if (tp == null)
                        {
                            continue;
                        }
                        AnimationCurve curv = tp.animationCurve;
                        tp = UITweener.Begin<TweenPosition>(child_bg.gameObject, tp.duration);
                        tp.animationCurve = curv;
                        tp.Play();
                    }
                    Transform child_title = tmpChild.FindChild("Sprite_Title");
                    if (child_title != null)
                    {
                        TweenPosition tp = child_title.GetComponent<TweenPosition>();
                        if (tp == null)
                        {
                            continue;
                        }
                        AnimationCurve curv = tp.animationCurve;
                        tp = UITweener.Begin<TweenPosition>(child_title.gameObject, tp.duration);
                        tp.animationCurve = curv;
                        tp.Play();
                    }
                }
                else
                {
                    tmpChild.gameObject.SetActive(false);
                }
            }
        }
    }

    // 表示は変わらないのでいらないけど入れておいたほうがいいかなあ
    public void OnRotationPanelContentUnSelected(GameObject sender)
    {

    }

    public void Init()
    {
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        model = Singleton<DataBase>.Instance.GetModel<HomeDataModel>();
        userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (model != null)
        {
            LabelHomeSerif.text = UILabelUtility.ReplaceNewLine(model.homeSerifText);
            LabelHomeSerif.text = LabelHomeSerif.text.Replace("<主人公>", userDataModel.name);

            TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", model.homeSerifCharaImg + ".png");
            if (textureModel != null)
            {
                TextureChara.mainTexture = textureModel.Texture;
            }

            LabelRank.text = string.Format("Rank:[FFD426]{0}[-]", model.rank);

            if (userDataModel.level >= userDataModel.playerParameterMst.maxLevel)
            {
                LabelRankDetail.text = string.Format("MAX");
                RankProgressBar.GetComponent<UISlider>().value = 1f;
            }
            else
            {
                LabelRankDetail.text = string.Format("{0}/{1}", userDataModel.exp - userDataModel.playerParameterMst.accumExp, userDataModel.playerParameterMst.nextExp);
                float expRatio = (float)(userDataModel.exp - userDataModel.playerParameterMst.accumExp) / (float)userDataModel.playerParameterMst.nextExp;
                RankProgressBar.GetComponent<UISlider>().value = expRatio;
            }
            LabelName.text = userDataModel.name;
            LabelStones.text = string.Format("召喚石:[FFD426]{0}[-]", userDataModel.coin, model.staminaMax);
            LabelAp.text = string.Format("体力:[FFD426]{0}[-]/{1}", userDataModel.stamina, model.staminaMax);

            float stamina_rate = (float)userDataModel.stamina / (float)userDataModel.staminaMax;
            StaminaProgressBar.GetComponent<UISlider>().value = stamina_rate;

            LabelApTime.gameObject.SetActive(false);
            if (model.infoNewNum > 0)
            {
                LabelInfo.transform.parent.gameObject.SetActive(true);
                LabelInfo.text = Mathf.Clamp(model.infoNewNum, 1, 999).ToString();
            }
            else
            {
                LabelInfo.transform.parent.gameObject.SetActive(false);
            }

            if (model.presentNumOnCircle > 0)
            {
                StartCoroutine(setBubbleVisible(BubblePresent, Mathf.Clamp(model.presentNumOnCircle, 1, 200).ToString()));
            }
            else
            {
                BubblePresent.SetActive(false);
            }

            if (userDataModel.ap > 0 && PentaButton != null && PentaButton.activeSelf)
            {
                BubblePentagram.SetActive(true);
                StartCoroutine(setBubbleVisible(BubblePentagram, userDataModel.ap.ToString())); ;
            }
            else
            {
                BubblePentagram.SetActive(false);
            }

            // ランキング結果
            EventQuestGetRankingRewardModel[] eventQuestGetRankingRewardModel =
                Singleton<DataBase>.Instance.GetModel<EventQuestGetRankingRewardModel[]>();
            if (eventQuestGetRankingRewardModel != null && eventQuestGetRankingRewardModel.Length > 0)
            {
                GetRankingRewardPopup.SetActive(true);
                NGUICamera.eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
                GetRankingRewardLabel.text = "おめでとうございます！\n" + 
														  "「"+ eventQuestGetRankingRewardModel[0].questName +"」で\n" + 
														  "フレンド内「"+ eventQuestGetRankingRewardModel[0].userRanking +"位」に入賞しました！" + "\n\n" +
														  "報酬がプレゼントボックス内に\n" +
														  "追加されました。";

                Singleton<DataBase>.Instance.SetModel<EventQuestGetRankingRewardModel[]>(null);
            }


            FieldSummaryModel[] fieldModelList = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>();
            FieldSummaryModel lastFieldModel = null;

            foreach (var f in fieldModelList) {
                if (f.active) {
                    this.RegistRotationPanelContent(f.fieldId);
                    if (f.isFirst && lastFieldModel == null) {
                        lastFieldModel = f;
                    }
                }
            }
            this.OnRotationPanelSelected(lastFieldModel);
            CheckLoginBonus();
            this.RecheckBonus();
            _init = true;
        }
    }
    private void RecheckBonus() {
        LoginBonusResultModel loginBonus = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
        if (loginBonus != null && loginBonus.processed) {
            Singleton<DataBase>.Instance.DeleteModel<LoginBonusResultModel>();
        }

        BattlePartnerBonusModel partnerBonus = Singleton<DataBase>.Instance.GetModel<BattlePartnerBonusModel>();
        if (partnerBonus != null && partnerBonus.processed) {
            Singleton<DataBase>.Instance.DeleteModel<BattlePartnerBonusModel>();
        }

        GroupConnectionTask tsk = new GroupConnectionTask();
        tsk.AddRequest<LoginbonusCheckRequest, LoginBonusResultModel>(null, false);
        tsk.AddRequest<HomeBattlePartnerBonusRequest, BattlePartnerBonusModel>(null, false);
        tsk.Enqueue(PageSwitchManager.Effect.PretaskNone);
    }

    public void CheckLoginBonus()
    {
        LoginBonusResultModel model = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
        if (model != null && !model.processed)
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "login_bonus_list_page",
                    PageSwitchManager.Effect.None,
                    PageSwitchManager.LoadType.Additional,
                    new LoginBonusListPagePretask()
                   );
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            // コネクション完了を待たない！
            this.CheckPartnerBonus();
        }
    }

    private void OnReceivePresentNum(HomeDataRes res)
    {
        if (res.header.IsSuccess())
        {
            if (res.homeData.presentNumOnCircle > 0)
            {
                int lable_num = Mathf.Clamp(res.homeData.presentNumOnCircle, 1, 200);
                StartCoroutine(setBubbleVisible(BubblePresent, lable_num.ToString() + ""));
            }
            else
            {
                BubblePresent.SetActive(false);
            }
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    public void RefreshPresentNum()
    {
        var apiRequest = MsgPackDataAPI.CreateConnection<HomeDataRes>(
                "/present/getCount/",
                OnReceivePresentNum
            );
        Singleton<APIManager>.Instance.StartConnection(apiRequest);
    }

    public void CheckPartnerBonus()
    {

        BattlePartnerBonusModel model = Singleton<DataBase>.Instance.GetModel<BattlePartnerBonusModel>();
        if (model != null && !model.processed)
        {
            model.processed = true;
            if (model.battleCount > 0)
            {
                this.ShowPartnerBonusWindow(model);
                return;
            }
        }
        this.CheckCompetitionRanking();
    }

    // メッセージ結果ウィンドウ表示
    public void ShowPartnerBonusWindow(BattlePartnerBonusModel model)
    {
        BattleNumLabel.text = string.Format("パートナーとして同行した回数{0}{1}回", Environment.NewLine, model.battleCount);
        PointNumLabel.text = string.Format("{0}{1}{2}", model.strengthenPoint, Environment.NewLine, model.gachaPoint);
        PartnerBonusWindow.SetActive(true);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    // ボーナスウィンドウ閉じる
    public void OnPartnerBonusOKButtonClicked()
    {
        PartnerBonusWindow.SetActive(false);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        this.CheckCompetitionRanking();
    }

    public void RedirectPage(JSONObject data)
    {
        string page = data.GetString("page");

        if (page == "quest_selection_page")
        {
            BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
            battleSelectedModel.areaId = data.GetInt("area_id");
            battleSelectedModel.fieldId = data.GetInt("field_id");
            battleSelectedModel.worldId = data.GetInt("world_id");
            battleSelectedModel.questId = data.GetInt("quest_id");
            battleSelectedModel.IsBanner = true;
        }

        GameObject obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        WebviewUIController ctr = obj.GetComponent<WebviewUIController>();
        ctr.SetFrameActive(false);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        if (page == "home_page")
        {
            return;
        }
        ConnectionTask preTask = PretaskUtility.getPagePretask(page);
        if (preTask != null)
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                    page,
                    PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Clean,
                    preTask
                   );
        }
        else
        {
            this.SwitchToSummonPage(page);
        }
    }

    // イベントクエスト ランキング受け取りポップアップボタンクリック
    private void OnGetRankingRewardOkBtnClicked()
    {
        GetRankingRewardPopup.SetActive(false);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
    }

    // イベントクエスト ランキング受け取りポップアッププレゼントボックスボタンクリック
    private void OnGetRankingRewardPresentBoxBtnClicked()
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage(
                  "present_box_page",
                  PageSwitchManager.Effect.Loading,
                  PageSwitchManager.LoadType.Clean,
                  new PresentBoxPagePretask()
                 );
    }

    // 週間ランキング
    private void CheckCompetitionRanking()
    {
        CompetitionHomeRankingModel homeRankingModel = Singleton<DataBase>.Instance.GetModel<CompetitionHomeRankingModel>();

        if (homeRankingModel != null)
        {
            CompetitionHomeRankingsModel data = homeRankingModel.rankingData;

            if (data.ranking != null && 0 < data.ranking.Length)
            {
                DispCompetitionRanking(data.ranking);
            }
            else if (data.eventRanking != null && 0 < data.eventRanking.Length)
            {
                competitionEventRanking.isEventRank = true;
                DispCompetitionEventRanking(data.eventRanking);
            }
        }
    }

    private void DispCompetitionRanking(CompetitionRankModel[] rankData)
    {
        competitionRanking.title.text = "週間ランキング結果";
        competitionRanking.popup.SetActive(true);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        foreach (Transform tmpChild in competitionRanking.rankGrid.transform)
        {
            if (tmpChild.gameObject == competitionRanking.rankBase)
            {
                continue;
            }
            GameObject.Destroy(tmpChild.gameObject);
        }

        foreach (var rankModle in rankData)
        {
            GameObject rankClone = GameObjectUtility.AddChild(competitionRanking.rankGrid.gameObject, competitionRanking.rankBase);

            SetCompetitionRankContents(rankClone, rankModle);
            rankClone.SetActive(true);
            competitionRanking.rankGrid.Reposition();
        }
        SetAtlasTexture();
    }

    private void DispCompetitionEventRanking(CompetitionRankModel[] eventRankData)
    {
        competitionEventRanking.title.text = "イベントランキング結果";
        competitionEventRanking.popup.SetActive(true);
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        foreach (Transform tmpChild in competitionEventRanking.rankGrid.transform)
        {
            if (tmpChild.gameObject == competitionEventRanking.rankBase)
            {
                continue;
            }
            GameObject.Destroy(tmpChild.gameObject);
        }

        foreach (var eventRankModle in eventRankData) {
            GameObject rankClone = GameObjectUtility.AddChild(competitionEventRanking.rankGrid.gameObject, competitionEventRanking.rankBase);

            SetCompetitionRankContents(rankClone, eventRankModle);
            rankClone.SetActive(true);
            competitionEventRanking.rankGrid.Reposition();
        }
        SetAtlasTexture();
    }

    private void SetCompetitionRankContents(GameObject rankClone, CompetitionRankModel data)
    {
        UISprite rankIcon = rankClone.transform.FindChild("RankingIcon").GetComponent<UISprite>();
        UILabel rankLabel = rankClone.transform.FindChild("RankingLabel").GetComponent<UILabel>();
        rankClone.name = "RankContainer" + data.rank.ToString("000000");

        switch (data.rank)
        {
        case 0:// 圏外
            rankClone.name = "zRankContainer" + data.rank.ToString("000000");
            rankLabel.text = "-";
            rankIcon.gameObject.SetActive(false);
            rankLabel.gameObject.SetActive(true);
            break;
        case 1:
            rankIcon.spriteName = "img_rank01";
            break;
        case 2:
            rankIcon.spriteName = "img_rank02";
            break;
        case 3:
            rankIcon.spriteName = "img_rank03";
            break;
        default:
            rankIcon.spriteName = "rank_4";
            rankLabel.text = data.rank.ToString();
            if (99 < data.rank)
            {
                rankIcon.alpha = 0.3f;
            }
            rankLabel.gameObject.SetActive(true);
            break;
        }

        rankClone.transform.FindChild("User_Name").GetComponent<UILabel>().text = data.userData.name;
        rankClone.transform.FindChild("Range_Label").GetComponent<UILabel>().text = string.Format("到達距離:[752615]{0}m[-]", data.distance);
        rankClone.transform.FindChild("Total_Range_Label").GetComponent<UILabel>().text = string.Format("週間累計:[752615]{0}m[-]", data.totalDistance);

        GameObject unitBaseObj = rankClone.transform.FindChild("UnitBase").gameObject;
        UnitBaseController unitBaseCtrl = unitBaseObj.GetComponent<UnitBaseController>();

        if (unitBaseCtrl != null)
        {
            unitBaseCtrl.PartyModel = data.leaderUnit;
            unitBaseCtrl.Init();
        }
    }

    // 週間ランキング結果ポップアップ
    private void OnCompetitionRankPopupCloseBtnClicked()
    {
        CompetitionHomeRankingModel homeRankingModel = Singleton<DataBase>.Instance.GetModel<CompetitionHomeRankingModel>();

        if (homeRankingModel != null)
        {
            if (!competitionRanking.isEventRank && homeRankingModel.rankingData.ranking != null && 0 < homeRankingModel.rankingData.ranking.Length)
            {
                homeRankingModel.rankingData.ranking = null;
                Singleton<DataBase>.Instance.SetModel<CompetitionHomeRankingModel>(homeRankingModel);
                competitionRanking.popup.SetActive(false);
            }
            if (competitionEventRanking.isEventRank && homeRankingModel.rankingData.eventRanking != null && 0 < homeRankingModel.rankingData.eventRanking.Length)
            {
                homeRankingModel.rankingData.eventRanking = null;
                Singleton<DataBase>.Instance.SetModel<CompetitionHomeRankingModel>(homeRankingModel);
                competitionEventRanking.popup.SetActive(false);
            }
        }
        NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        CheckCompetitionRanking();
    }

    private int world_previous_id = -1;

    private void uiAppears()
    {
        MyAnimationUtility.PlayAnimation(PresentButton, "homepagepresentbuttonin", 0.0f, 1.0f);
        MyAnimationUtility.PlayAnimation(InfoButton, "homepageinfobuttonin", 0.0f, 1.0f);
        MyAnimationUtility.PlayAnimation(PentaButton, "homepagemissionbuttonin", 0.0f, 1.0f);
        MyAnimationUtility.PlayAnimation(MissionButton, "homepagepentabuttonin", 0.0f, 1.0f);

        MyAnimationUtility.PlayAnimation(BannerContainer, "homepagebannerbuttonin", 0.0f, 1.0f);
        MyAnimationUtility.PlayAnimation(MiddleButton, "homepagemiddlebuttonin", 0.0f, 1.0f);
        MyAnimationUtility.PlayAnimation(Header, "homepageheaderbuttonin", 0.0f, 1.0f);

    }

    public void uiDisappears()
    {

        MyAnimationUtility.PlayAnimation(PresentButton, "homepagepresentbuttonin", 1.0f, -1.5f);
        MyAnimationUtility.PlayAnimation(InfoButton, "homepageinfobuttonin", 1.0f, -1.5f);
        MyAnimationUtility.PlayAnimation(PentaButton, "homepagemissionbuttonin", 1.0f, -1.5f);
        MyAnimationUtility.PlayAnimation(MissionButton, "homepagepentabuttonin", 1.0f, -1.5f);

        MyAnimationUtility.PlayAnimation(BannerContainer, "homepagebannerbuttonin", 1.0f, -1.5f);
        MyAnimationUtility.PlayAnimation(MiddleButton, "homepagemiddlebuttonin", 1.0f, -1.5f);
        MyAnimationUtility.PlayAnimation(Header, "homepageheaderbuttonin", 1.0f, -1.5f);
    }

    private IEnumerator setBubbleVisible(GameObject BubbleObject, string message)
    {

        BubbleObject.SetActive(false);
        MyAnimationUtility.SetTweenAlpha(BubbleObject);
        MyAnimationUtility.SetTweenAlpha(BubbleObject.transform.GetChild(0).gameObject);
        yield return new WaitForSeconds(1.0f);
        BubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>().enabled = true;
        BubbleObject.GetComponent<TweenAlpha>().enabled = true;
        BubbleObject.SetActive(true);

        if (BubbleObject.GetComponentInChildren<UILabel>() != null)
        {
            BubbleObject.GetComponentInChildren<UILabel>().text = message;
        }

    }

    private void resetAllBubbles()
    {
        resetABubble(BubblePresent);
        resetABubble(BubblePentagram);
    }

    private void resetABubble(GameObject bubbleObject)
    {
        if (bubbleObject.GetComponent<TweenAlpha>())
        {
            Destroy(bubbleObject.GetComponent<TweenAlpha>());
        }
        if (bubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>())
        {
            Destroy(bubbleObject.transform.GetChild(0).GetComponent<TweenAlpha>());
        }
    }

    private IEnumerator hideAll()
    { // こちらはサイドメニューに侵食しないように。バナーボタン、大ボタンとその吹き出し
        resetAllBubbles();
        yield return new WaitForSeconds(0.1f);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = (1 << Config.LAYER_NONE);
        }

    }

    public void FreezeAll(bool enable)
    {
        setAllAnimation(enable);
    }

    private void setAllAnimation(bool enable)
    {
        GoQuestButton.GetComponentInChildren<TweenPosition>().enabled = !enable;
        if (BannerArrowLeft.activeSelf)
        {
            BannerArrowLeft.GetComponent<TweenAlpha>().enabled = enable;
        }
        if (BannerArrowRight.activeSelf)
        {
            BannerArrowRight.GetComponent<TweenAlpha>().enabled = enable;
        }
        BannerGrid.GetComponent<CustomUICenterOnChild>().springStrength = (enable ? 0 : this.SpringPanelStrength);
    }
}
