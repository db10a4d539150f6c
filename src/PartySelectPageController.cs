/*
 * Runs a party selection page that shows five parties on a sliding SelectorPanel, lists boost
 * items, shows the selected party's skills and deck cost, and starts a quest with the selected
 * party. Awake wires the buttons, or greys them out during tutorials. OnEnable binds each party
 * slot to its PartyUnitModel from the DataBase, then calls CheckIndex. Start reopens the party
 * remembered in PlayerPrefs. Left, right and party-button clicks move the panel and then call
 * CheckIndex, which writes the chosen partyDataId into BattleSelectedModel and refreshes the
 * labels. The start button runs a delayed coroutine that validates the party and cost, then goes
 * to a conversation, a server check or the battle. The flags isSendStart, isCheckIndex and
 * IsQuestStartButtonPressed, and a pending-transition counter, gate input while these steps run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inherits RegistUIButton and UnregistUIButton from UIControllerBase and uses them to route each
/// button's click to a public method here by name.
/// </summary>
public class PartySelectPageController : UIControllerBase
{
    // パーティ選択画面設定
    public const int DEFAULT_SETTINGS = 0;
    /// <summary>
    /// One of these two values is stored in PageSeggings on every OnEnable. A value of 1 means a
    /// MATH_BATTLE quest, and the page then offers area selection instead of quest selection.
    /// </summary>
    public const int MATH_BATTLE_SETTINGS = 1;
    
    // UIの表示モータイプ
    private const int VIEW_TYPE_BASE = 1;
    /// <summary>
    /// VIEW_TYPE_CHANGE is the mode OnPartyEditButtonClicked hands to the party edit page, both
    /// through its static PageSettings and through its pretask.
    /// </summary>
    private const int VIEW_TYPE_CHANGE = 2;
    
    // クエスト開始ボタン、戻るボタン等、各ボタンホルダー
    public GameObject PartyEditButton;
    public GameObject ReturnButton;
    public GameObject StartButton;
    public GameObject AreaSelectButton;
    public GameObject QuestSelectButton;
    public GameObject NoPartyLabel;
    public UILabel CostLabel;
    
    /// <summary>
    /// Party tabs. The index of each tab must match Parties, party_model and the names in partyDic,
    /// because CheckIndex toggles PartyButton[index] with index clamped to 0..4.
    /// </summary>
    public GameObject[] PartyButton;
    public UIGradientLabel PartyEditButtonLabel;
    
    public GameObject LeftButton;
    public GameObject RightButton;
    
    public GameObject Panel;
    /// <summary>
    /// One page object per party. Child 0 of each holds slots named Unit_Sprite_BG_1 to
    /// Unit_Sprite_BG_5, which OnEnable, GetDeckCost, IsPartyEmpty and OnChangeUnitStatus look up
    /// by name.
    /// </summary>
    public GameObject[] Parties;
    
    public UICamera Front2DCamera;
    public UICamera NGUICamera;
    public GameObject GridCamera;
    
    public UICamera PopupCamera;
    
    public GameObject SkillButton;
    public UIGradientLabel SkillButtonLabel;
    
    public GameObject SkillPopup;
    public GameObject SkillPopupReturnButton;
    public UILabel LeaderSkillLabel;
    public UILabel PartnerSkillLabel;
    
    public GameObject WarningWindow;
    public UILabel WarningTitleLabel;
    public UILabel WarningLabel;
    public GameObject WarningReturnButton;
    
    public GameObject UseItemGrid;
    public GameObject PartySelectBoostItemBase;
    
    /// <summary>
    /// Loaded in OnEnable and indexed in the same order as Parties. CheckIndex, UpdateSkillStatus,
    /// CheckPartyNotCleard and the start coroutine read it, so they need OnEnable to have run
    /// first.
    /// </summary>
    private PartyModel[] party_model;

    /// <summary>
    /// Maps a tab's GameObject name to its party index. It is filled only on the non-tutorial path
    /// of Awake, so during tutorials every lookup in OnPartyButtonClicked misses and yields 0.
    /// </summary>
    private Dictionary<string, int> partyDic = new Dictionary<string, int>();

    /// <summary>
    /// Counts party transitions whose 0.5 s start-button re-enable coroutine has not yet finished.
    /// For example, two clicks 0.2 s apart raise it to 2. The first coroutine lowers it to 1 and
    /// leaves the button disabled. The second lowers it to 0 at 0.7 s and re-enables the button.
    /// </summary>
    private int partyTransitionButtonPushedTimes;

    // パーティ画面の配置モット
    public static int PageSeggings;

    /// <summary>
    /// Found lazily in OnEnable. Its main camera is switched off while this page is enabled and
    /// back on in OnDisable.
    /// </summary>
    private QuestSelectionPageController qspc;
	
    // クエスト開始ボタンが押されたかどうか(true:押されている false:押されていない)
	private bool IsQuestStartButtonPressed;
	
	/// <summary>
	/// 生成時デフォルトで選択しているIndex値（-1なら未選択）
	/// </summary>
	public int DefaultIndex {get;set;}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
        // Tutorial path. The buttons are greyed and unregistered, and the panel cannot be dragged.
        // The early return also skips filling partyDic, setting DefaultIndex and the page cleanup
        // below. The start button's collider is off here and is registered and enabled only by the
        // delayed callback in OnEnable.
        if( TutorialManager.IsSixthMap() || TutorialManager.IsFirstQuest() || TutorialManager.IsSecondQuest() ){
            if( StartButton != null ) {
                StartButton.GetComponent<BoxCollider>().enabled = false;
            }

            //リストは移動できないようにする
            Panel.GetComponent<UIDraggablePanel>().enabled = false;

            //戻るボタン（操作感を感じるように色替えるだけ）
            if( ReturnButton != null ) {
                // The button is unregistered and only recoloured, so it still looks present but
                // does nothing when tapped.
                UnregistUIButton( ReturnButton );
                ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }

            //パーティ編成ボタン（操作感を感じるように色替えるだけ）
            if( PartyEditButton != null ) {
                UnregistUIButton( PartyEditButton );
                PartyEditButton.GetComponentInChildren<UISprite>().color = Color.gray;
                PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            }

            //ステータスボタン（操作感を感じるように色替えるだけ）
            if( SkillButton != null ) {
                UnregistUIButton( SkillButton );
                SkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
                SkillButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            }
            
            return;
        }

        // Scene内のUIButtonの登録
        if( ReturnButton != null ) {
			RegistUIButton( ReturnButton, "OnReturnButtonClicked" );
			ReturnButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
		if( SkillButton != null ) {
			RegistUIButton( SkillButton, "OnSkillButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null );
		}
		if( SkillPopupReturnButton != null ) {
			RegistUIButton( SkillPopupReturnButton, "OnSkillPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}
        if( StartButton != null ) {
			// The start button is registered 1.5 s late through QuestStartButtonRegistration
			// rather than here, so taps during the first moments after the page loads do nothing.
			StartCoroutine (QuestStartButtonRegistration());
		}
		if( PartyEditButton != null ) {
			RegistUIButton( PartyEditButton, "OnPartyEditButtonClicked" );
			PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
		if( PartyButton != null ) {
			foreach( GameObject seg in PartyButton )
			{
				RegistUIButton( seg, "OnPartyButtonClicked" );
			}
        }
        if (AreaSelectButton != null)
        {
            RegistUIButton(AreaSelectButton, "OnAreaSelectButtonClicked");
        }
        if (QuestSelectButton != null)
        {
            RegistUIButton(QuestSelectButton, "OnQuestSelectButtonClicked");
        }
        if ( LeftButton != null ) {
			RegistUIButton( LeftButton, "OnLeftButtonClicked" );
		}
		if( RightButton != null ) {
			RegistUIButton( RightButton, "OnRightButtonClicked" );
		}
		if( WarningReturnButton != null ) {
			RegistUIButton( WarningReturnButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}
			
		// パーティ辞書の利用準備
		partyDic.Add("Button_Party_1", 0);
		partyDic.Add("Button_Party_2", 1);
		partyDic.Add("Button_Party_3", 2);
		partyDic.Add("Button_Party_4", 3);
		partyDic.Add("Button_Party_5", 4);
		
		// Snaps the panel straight to the first party (the second argument is true here, unlike
		// the animated GoIndex in OnPartyButtonClicked). Start may then move it to a remembered
		// party a frame later.
		DefaultIndex = 0;
        Panel.GetComponent<SelectorPanel>().GoIndex(DefaultIndex, true);

        // OnPartyEditButtonClicked opens party_edit_page with LoadType.Normal, so that page can
        // still be loaded when this page is created again. It is destroyed here, and a loaded
        // quest selection page is made active again.
        PageRoot party_edit_page = Singleton<PageLoader>.Instance.GetPage("party_edit_page");
        if (party_edit_page != null)
        {
            Singleton<PageLoader>.Instance.DestroyPage("party_edit_page");
        }

        PageRoot quest_selection_page = Singleton<PageLoader>.Instance.GetPage("quest_selection_page");
        if (quest_selection_page != null)
        {
            quest_selection_page.gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Runs on every show, not only the first. It first clears the start flags so that an attempt
    /// left unfinished the last time the page was open cannot block input now.
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture();
        IsQuestStartButtonPressed = false; // クエスト開始ボタンはOFFにしておく
        isCheckIndex = false;
        isSendStart = false;

        // During tutorials: on the sixth map the party tabs are made inert. After a 1 s delay the
        // tutorial overlay is loaded on top and the start button, which Awake left unregistered,
        // is finally registered and enabled.
        if (TutorialManager.IsSixthMap() || TutorialManager.IsFirstQuest() || TutorialManager.IsSecondQuest()) {
            if (TutorialManager.IsSixthMap()) {
                foreach (GameObject seg in PartyButton) {
                    seg.GetComponent<UIToggle>().enabled = false;
                    UnregistUIButton(seg);
                }
            }
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () =>
            {
                TutorialManager.ppt_id = 237;
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "tutorial_overlay_page",
                    PageSwitchManager.Effect.None,
                    PageSwitchManager.LoadType.Additional
                );

                if (StartButton != null)
                {
                    RegistUIButton(StartButton, "OnStartButtonClicked");
                    StartButton.GetComponent<BoxCollider>().enabled = true;
                }
            });
        }

        // Binds party_model[i] to Parties[i]. The loop expects at least as many models as pages,
        // and five units in each partyUnit array.
        party_model = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();
        int i = 0;
        int o = 0;
        int leader_unit_level = 0;
        foreach (GameObject seg in Parties)
        {
            //リーダーユニットレベル設定
            leader_unit_level = 0;
            for (; o < 5; o++)
            {
                if (party_model[i].partyUnit[o].isLeaderUnit == 1)
                {
                    leader_unit_level = party_model[i].partyUnit[o].unitLevel;
                    break;
                }
            }
            
            o = 0;
            // Binds slot o (named with a 1-based suffix) to unit o of party i.
            for (; o < 5; o++)
            {
                Transform child = seg.transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (o + 1));
                child.gameObject.GetComponent<PartySelectBaseController>().model =
                    party_model[i].partyUnit[o];

                //フレンドパーティ判定
                PageRoot[] pages = FindObjectsOfType<PageRoot>();
                foreach (PageRoot page in pages) {
                    if (page.gameObject.name.Equals("quest_selection_page")
                        || page.gameObject.name.StartsWith("area_page"))
                    {
                        PartyUnitModel temp_model = child.gameObject.
                            GetComponent<PartySelectBaseController>().model;
                        //フレンド使用時にヘルプ表示ができるように一つ前の表示を消す
                        if (temp_model.isPartnerUnit == 1) {
                            child.gameObject.GetComponent<PartySelectBaseController>()._init = false;
                        }
                    }
                }
            }
            i++;
            o = 0;
        }

        // Back input is enabled for the default layer, and the front camera listens only to the
        // FRONT2D layer. As with every mask here, 1 << layer sets one bit, so layer 8 would give
        // 256.
        LayerManager.EnableBackInput(Config.LAYER_DEFAULT);
		Front2DCamera.eventReceiverMask = 1 << Config.LAYER_FRONT2D;

		// Called only after party_model is set, because CheckIndex reads party_model[index].
		CheckIndex();

		// Picks the settings from the battle type. Both cases hide ReturnButton. MATH_BATTLE shows
		// the area select button, and every other type shows the quest select button.
		BattleSelectedModel bsm = BattleSelectedModel.Get();
        if (bsm.battleType == BattleType.MATH_BATTLE)
        {
            PageSeggings = MATH_BATTLE_SETTINGS;
        }
        else
        {
            PageSeggings = DEFAULT_SETTINGS;
        }

        switch (PageSeggings)
        {
            case MATH_BATTLE_SETTINGS:
                AreaSelectButton.SetActive(true);
                QuestSelectButton.SetActive(false);
                ReturnButton.SetActive(false);
                break;
            case DEFAULT_SETTINGS:
                AreaSelectButton.SetActive(false);
                QuestSelectButton.SetActive(true);
                ReturnButton.SetActive(false);
                break;
        }

        // This can re-register QuestSelectButton and hide parts of the area page when this page
        // was opened over another one.
        InitBackgroundGroup();
        
        // The popup camera takes no input until ShowWarningWindow enables it.
        PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;

        // Starts the start-button gate with no pending transitions.
        partyTransitionButtonPushedTimes = 0;

        // Re-enables the start button, which a previous start attempt may have left disabled.
        this.StartButton.GetComponent<BoxCollider>().enabled = true;
        this.StartButton.GetComponent<UIButton>().enabled = true;

		if(qspc == null){
			qspc = FindObjectOfType<QuestSelectionPageController>();
		}
		if(qspc != null){
			qspc.SetMainCameraEnable(false);
		}

        // Rebuilds the boost item rows from current data on each show, then refreshes the cost
        // label for the current party.
        CreateUseItemObjects();
        UpdateCost();
	}

    private void OnDisable()
    {
        if(qspc != null){
			qspc.SetMainCameraEnable(true);
		}
    }

	/// <summary>
	/// Runs once, after the first OnEnable. LastSelectedParty is stored 1-based, with 0 meaning
	/// none saved. LastUsedParty is stored 0-based.
	/// </summary>
	private void Start()
	{
        var area_page = FindObjectOfType<AreaPageController>();
        if (area_page != null)
        {
            area_page.DefaultCameraStatusPanel();
        }

        // Example: LastSelectedParty 3 gives lastindex 2, which selects Button_Party_3. The key is
        // then deleted, so only the next opening restores it. If it is 0, LastUsedParty is used as
        // it is.
        int last_selected_party = GetLastSelectedParty();
        int lastindex = 0;

        //初期表示処理
        if (last_selected_party == 0)
        {
            lastindex = GetLastUsedParty();
        }
        else
        {
            lastindex = last_selected_party - 1;
            DeleteLastSelectedParty();
        }
        
        // Index 0 is already shown, so only a nonzero index triggers a simulated tab click. The
        // click waits one frame.
        if (lastindex > 0 && Singleton<CoroutineUtility>.Instance != null)
        {
            Singleton<CoroutineUtility>.Instance.WaitOneFrame(
                () =>
                    {
                        this.OnPartyButtonClicked(this.PartyButton[lastindex]);
                    });
        }

        // Deactivating and reactivating GridCamera in the same frame runs its disable and enable
        // handlers again.
        if (GridCamera != null)
        {
            GridCamera.gameObject.SetActive(false);
            GridCamera.gameObject.SetActive(true);
        }
	}
    
    /// <summary>
    /// Seconds since the last status flip.
    /// </summary>
    public float timer = 0;
    /// <summary>
    /// True only while CheckIndex runs. OnStartButtonClicked and the start coroutine refuse to
    /// proceed while it is set.
    /// </summary>
    private bool isCheckIndex = false;
    /// <summary>
    /// Set when a start attempt begins and cleared when validation or the server check fails. While
    /// it is set, the return, party edit and start buttons do nothing.
    /// </summary>
    private bool isSendStart = false;
    /// <summary>
    /// Alternates between 1 and 2 and is passed to every unit status display.
    /// </summary>
    private int NowStatus = 1;
	private void Update()
	{
        timer += Time.deltaTime;

        // Floor(timer) reaches 2 once timer passes 2.0, for example 2.01 gives 2 and 2 % 3 == 2.
        // The timer is then reset, so it never reaches 3, and the flip happens about every 2
        // seconds.
        if (Math.Floor(timer) % 3 == 2)
        {
            OnChangeUnitStatus();
            timer = 0;
        }
	}

    /// <summary>
    /// Flips NowStatus and pushes it to the five status displays of every party page. Each display
    /// is found at Unit_Sprite_BG_n/Sprite_Bg/Sprite_Status_Bg.
    /// </summary>
    private void OnChangeUnitStatus()
    {
        if (NowStatus == 1)
        {
            NowStatus = 2;
        }
        else
        {
            NowStatus = 1;
        }

        foreach (GameObject page in Parties)
        {
            for (int i = 0; i < 5; i++)
            {
                var UnitStatusBaseController =
                    page.transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (i + 1))
                    .FindChild("Sprite_Bg").FindChild("Sprite_Status_Bg").gameObject.GetComponent<UnitStatusBaseController>();
                UnitStatusBaseController.OnChangeStatus(NowStatus);
            }
        }
    }

    /// <summary>
    /// PartySelectBoostItemBase is a hidden template. Every other child of its parent is a clone
    /// from an earlier call and is destroyed first. Unity destroys objects at the end of the frame,
    /// so those clones still exist during this call.
    /// </summary>
    private void CreateUseItemObjects()
    {
        var boostItemInfoDataModel = Singleton<DataBase>.Instance.GetModel<BoostItemInfoDataModel>();

        foreach (Transform child in PartySelectBoostItemBase.transform.parent)
        {
            if (child.gameObject != PartySelectBoostItemBase)
            {
                Destroy(child.gameObject);
            }
        }

        //ブーストアイテム情報作る
        int max_row = 0;

        for (int i = 0; i < boostItemInfoDataModel.boostItemInfoData.Length; i ++)
        {
            var info = boostItemInfoDataModel.boostItemInfoData[i];
            // An item whose effectLimitDate and num are both 0 gets no row.
            if (info.effectLimitDate == 0 && info.num == 0) { continue; }

            // The clone is added beside the template and filled with its item data. max_row counts
            // the clones made.
            var obj = NGUITools.AddChild(PartySelectBoostItemBase.transform.parent.gameObject, PartySelectBoostItemBase);
            if (obj != null)
            {
                var script = obj.GetComponent<PartySelectBoostItemBaseController>();
                script.SetBoostItemInfoData(info);
                obj.SetActive(true);

                max_row++;
            }
        }

        // repositionNow asks the UIGrid to lay its children out again on its next update.
        UseItemGrid.GetComponent<UIGrid>().repositionNow = true;
        PartySelectBoostItemBase.SetActive(false);

        // Only rows whose controller holds item data get a click handler, so children without data
        // are left unregistered.
        foreach (Transform child in UseItemGrid.transform)
        {
            var script = child.gameObject.GetComponent<PartySelectBoostItemBaseController>();
            if (script != null)
            {
                if (script.IsSetBoostItemInfoData())
                {
                    RegistUIButton(child.gameObject, "OnBoostItemButtonClicked");
                }
            }
        }

        //アイテムが３つ以下ならドラッグを消す
        if (max_row <= 3)
        {
            var panel = UseItemGrid.transform.parent.gameObject.GetComponent<UIDraggablePanel>();
            if (panel != null)
            {
                panel.enabled = false;
            }
        }
    }

    /// <summary>
    /// Toggles the clicked row. If ChangeCheckStatus refuses the change, nothing else is touched.
    /// </summary>
    public void OnBoostItemButtonClicked(GameObject sender)
    {
        var controller = sender.GetComponent<PartySelectBoostItemBaseController>();
        bool result = controller.ChangeCheckStatus(!controller.isCheck);
        controller.UpdateLimitTime();

        if (!result)
        {
            return;
        }

        //他のやつ殺す
        foreach (Transform child in UseItemGrid.transform)
        {
            var script = child.gameObject.GetComponent<PartySelectBoostItemBaseController>();
            if (script != null)
            {
                if (script.IsSetBoostItemInfoData())
                {
                    // Rows with the same boostItemMstId as the clicked row, including the row
                    // itself, are left alone.
                    if (controller.boostItemMstId == script.boostItemMstId)
                    {
                        continue;
                    }

                    // 他人に伝えて、操作権を放棄させる
                    if (controller.effectTarget == script.effectTarget && script.isEnable)
                    {
                        script.isOtherCheck = controller.isCheck;

                        if (controller.isCheck)
                        {
                            script.ChangeCheckStatus(false);
                        }
                        script.UpdateLimitTime();
                    }
                }
            }
        }
    }

    /// <summary>
    ///「戻る」ボタンクリック時の処理です.
    /// </summary>
    public void OnReturnButtonClicked()
	{
		// Ignored once a start attempt is under way. Input is locked on both cameras before the
		// page switch so that no further taps land during loading.
		if( isSendStart == false ){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

			BattleSelectedModel bsm = BattleSelectedModel.Get();
			// The destination depends on the battle type. MATH_BATTLE goes to the area page using
			// fieldId and worldId, EVENT_QUEST goes to the event detail page, and every other type
			// goes to quest selection using areaId.
			if( bsm.battleType == BattleType.MATH_BATTLE ) {
				int areaId = bsm.fieldId;
				int worldId = bsm.worldId;
				string nextPageName = "area_page";

				Singleton<PageSwitchManager>.Instance.SwitchPage( nextPageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask( areaId, worldId, false), null );
			} else if( bsm.battleType == BattleType.EVENT_QUEST ) {
                //イベントクエストはイベント詳細に戻る
                Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask());
            }else{
				int areaId = bsm.areaId;
				Singleton<PageSwitchManager>.Instance.SwitchPage( "quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask( areaId, false, 0), null );
			}
		}
	}

    /// <summary>
    /// Switches no page. It hides this page through PageLoader and gives back the area page's
    /// cameras and the UI that InitBackgroundGroup hid. It also points the quest page's front
    /// camera and the mass popup camera back at their layers.
    /// </summary>
    public void OnAreaSelectButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        Singleton<PageLoader>.Instance.SetPageActive("party_select_page", false);

        var historyPage = FindObjectOfType<AreaPageController>();
        if (historyPage != null)
        {
            historyPage.SetMainCameraEnable(true);
            historyPage.SetFooterCameraEnable(true);
            historyPage.charaIcon.SetActive(true);
            historyPage.SummonStoneLabel.transform.parent.gameObject.SetActive(true);
            historyPage.EventBanners.SetActive(true);
            historyPage.NextArrow.SetActive(true);
        }

        // This local variable hides the cached qspc field and is looked up again here.
        var qspc = FindObjectOfType<QuestSelectionPageController>();
        if (qspc != null)
        {
            qspc.SetBackFront2DCamera();
        }

        //マッサボタンポップアップカメラ表示
        var mpc = FindObjectOfType<MassPopupController>();
        if (mpc != null)
        {
            mpc.gameObject.transform.FindChild("Popup Camera")
                .GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
    }

    public void OnQuestSelectButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        var bsm = BattleSelectedModel.Get();

        //クエストタイプによる遷移先の振り分け
		switch(bsm.battleType){
		// Daily and event quests return to their detail pages.
		case BattleType.DAILY_QUEST:
			Singleton<PageSwitchManager>.Instance.SwitchPage( "events/daily_quest_detail_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new DailyQuestDatailPagePretask() );
			break;
		case BattleType.EVENT_QUEST:
			Singleton<PageSwitchManager>.Instance.SwitchPage( "events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask() );
			break;
		default:
			// Any other type sets IsReturn and stores the model before switching to quest
			// selection.
			bsm.IsReturn = true;
			Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(bsm);
			int areaId = bsm.areaId;
			Singleton<PageSwitchManager>.Instance.SwitchPage( "quest_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask( areaId, false, 0), null );
			break;
		};

		// The runtime party model is cleared after the switch is requested, whichever branch ran.
		var partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		if (partyRuntimeModel != null)
		{
			Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>(null);
		}
    }

    /// <summary>
    /// 現のデッキ編成分で支払うコストを取得する
    /// </summary>
    /// <returns></returns>
    private int GetDeckCost()
    {
        // Sums deckCost over the five slots of the selected party, skipping the partner slot.
        // Example: units costing 10, 12 and 8, a partner costing 20 and an empty slot costing 0
        // give 30. It reads the slot controllers' models, so it depends on the binding done in
        // OnEnable.
        int cost = 0;
        int i = getSelectorIndex();
        for (int o = 0; o < 5; o++)
        {
            Transform child = Parties[i].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (o + 1));
            PartyUnitModel buf = child.gameObject.GetComponent<PartySelectBaseController>().model;

            if (buf.isPartnerUnit != 1)
            {
                cost += buf.deckCost;
            }
        }

        return cost;
    }

    private bool checkDeckCost()
    {
        // A cost equal to the user's maximum passes. For example, 30 against 30 returns true and
        // 31 returns false.
        var cost = GetDeckCost();
        UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        if (cost > userDataModel.deckCost)
        {
            //コスト超えてるぜ
            return false;
        }

        return true;
    }

    private IEnumerator QuestStartButtonRegistration()
    {
        // Waits 1.5 s after Awake before the start button responds.
        yield return new WaitForSeconds(1.5f);
        RegistUIButton(StartButton, "OnStartButtonClicked");
    }

    /// <summary>
    /// 「クエストに挑戦」ボタン押下時の処理です.
    /// </summary>
    public void OnStartButtonClicked()
    {
		// Does nothing while CheckIndex is running, while a start is already in flight, or while a
		// party transition has the button's collider disabled.
		if( isCheckIndex == false && isSendStart == false ){

            if (this.StartButton.GetComponent<BoxCollider>().enabled == false)
            {
                return;
            }

            // Set before the coroutine starts, so repeated taps during the 0.5 s wait are ignored.
            isSendStart = true;

            StartCoroutine(this.delayOnStartButtonClicked());
		}
    }

    private IEnumerator delayOnStartButtonClicked()
    {
        yield return new WaitForSeconds(0.5f);

        // Gives up if a CheckIndex is running when the wait ends.
        if (isCheckIndex)
        {
            yield break;
        }

        // Locks the start and party edit buttons while the party is validated and requested. Each
        // failure path below unlocks them and clears isSendStart.
        this.StartButton.GetComponent<BoxCollider>().enabled = false;
        this.StartButton.GetComponent<UIButton>().enabled = false;

        PartyEditButton.GetComponent<BoxCollider>().enabled = false;
        PartyEditButton.GetComponentInChildren<UISprite>().color = Color.gray;
        PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;

        BattleSelectedModel bsm = BattleSelectedModel.Get();
        PartyModel target_party = null;
        bool isEditedParty = false;

        // Looks up the party by the partyDataId that CheckIndex last wrote into
        // BattleSelectedModel.
        foreach (PartyModel party in party_model)
        {
            if (party.partyDataId == bsm.partyDataId)
            {
                target_party = party;
                break;
            }
        }

        // The party counts as formed if any non-partner unit has unitDataId above 0. A party
        // holding only the partner is rejected.
        foreach (PartyUnitModel party_unit in target_party.partyUnit)
        {
            if (party_unit.isPartnerUnit != 1 && party_unit.unitDataId > 0)
            {
                isEditedParty = true;
                break;
            }
        }

        if (!isEditedParty)
        {
            //パーティ未編成
            string title = "パーティ未編成";
            string message = "パーティを編成してください。";
            this.ShowWarningWindow(title, message);

            this.StartButton.GetComponent<BoxCollider>().enabled = true;
            this.StartButton.GetComponent<UIButton>().enabled = true;

            PartyEditButton.GetComponent<BoxCollider>().enabled = true;
            PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
            PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

            isSendStart = false;

            yield break;
        }

        // Rejects parties whose cost exceeds the user's deck cost limit. The logic is the same as
        // the cost label shown by UpdateCost.
        bool deckCostOk = this.checkDeckCost();

        if (!deckCostOk)
        {
            //パーティコスト超えてるぜ
            string title = "パーティコストオーバー";
            string message = string.Format("編成されているパーティのコストが{0}最大値を超えています。{0}パーティ編成をし直してみてください。", Environment.NewLine);
            this.ShowWarningWindow(title, message);

            this.StartButton.GetComponent<BoxCollider>().enabled = true;
            this.StartButton.GetComponent<UIButton>().enabled = true;

            PartyEditButton.GetComponent<BoxCollider>().enabled = true;
            PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
            PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

            isSendStart = false;

            yield break;
        }

         // From here on the tab and arrow handlers return at once, so the selected party cannot
         // change while the battle is being prepared.
         IsQuestStartButtonPressed = true; // クエスト開始ボタンは押された状態にしておく
        //チュートリアルかどうか
        if (TutorialManager.IsFifthBattle()) {
            bsm.questId = 90005;
            bsm.questStepId = 1;

            bsm.battleType = BattleType.NORMAL;

            PageSwitchUtility.GotoBattleScene();
            yield break;
        }

        // Remembers the 0-based index for Start to reopen next time.
        SaveLastUsedParty();//last used partyを保存

        //以下通常処理
        Singleton<DataBase>.Instance.SetModel<StoryMstModel>(null);
        Singleton<DataBase>.Instance.SetModel<SerifListModel>(null);

        // Non-MATH_BATTLE quests with questStepStatus 1 first fetch the story title (only for step
        // 1) and the dialogue list as one group. OnReceiveSerifList then picks the conversation
        // page or the battle.
        if (bsm.battleType != BattleType.MATH_BATTLE
                && bsm.questStepStatus == 1)
        {
            this.SetUseBoostItem();

            //ストーリー取得とセリフ取得
            GroupConnectionTask connection = new GroupConnectionTask();
            if (bsm.questStepId == 1)
            {
                var request = connection.AddRequest<QuestStoryTitleRequest, StoryMstModel>(null, false);
                request.SetQuestId(bsm.questId);
            }

            var temp_req =
                connection.AddRequest<QuestGetSerifListRequest, SerifListModel>(null, false);
            temp_req.SetIds(bsm.questId, bsm.questStepId, 1);
            connection.OnSuccess = () =>
            {
                this.OnReceiveSerifList(Singleton<DataBase>.Instance.GetModel<SerifListModel>());
            };
            connection.Enqueue(PageSwitchManager.Effect.InPageLoading);
            yield break;
        }

        // NORMAL battles ask the server whether the battle can be played with this party. Success
        // goes to OnReceiveEmptyResponse, and an error goes to onErrorReceiveCanPlayBattle, which
        // restores the buttons.
        switch (bsm.battleType)
        {
            case BattleType.NORMAL:
                //バトル実行できる時にリクエスト送る
                GroupConnectionTask connection = new GroupConnectionTask();
                var request = connection.AddRequest<BattleCanPlayBattleRequest>(null, false);
                request.SetIds(bsm.questId, bsm.questStepId, bsm.partyDataId);
                request.SetOnError(onErrorReceiveCanPlayBattle);
                connection.OnSuccess = this.OnReceiveEmptyResponse;
                connection.Enqueue(PageSwitchManager.Effect.InPageLoading);
                yield break;
        }

        // Every remaining case locks input, records the boost items and goes straight to battle.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;


        this.SetUseBoostItem();
        PageSwitchUtility.GotoBattleScene();
    }

    // バトル開始できないので、処理を解除する。
    private void onErrorReceiveCanPlayBattle(MsgPackDataHeader header)
    {
        // Undoes the locks set in delayOnStartButtonClicked and clears both start flags, so the
        // player can change the party or try again.
        this.isSendStart = false;
        this.StartButton.GetComponent<BoxCollider>().enabled = true;
        this.StartButton.GetComponent<UIButton>().enabled = true;

        PartyEditButton.GetComponent<BoxCollider>().enabled = true;
        PartyEditButton.GetComponentInChildren<UISprite>().color = Color.white;
        PartyEditButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        IsQuestStartButtonPressed = false; // クエスト開始ボタンはOFFにしているので復活
    }

    private void OnReceiveEmptyResponse()
    {
        #region input lock
        // Locks all input before the scene change, just as the direct battle path does.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        #endregion
        this.StartButton.GetComponent<BoxCollider>().enabled = false;
        this.SetUseBoostItem();
        PageSwitchUtility.GotoBattleScene();
    }

    /// <summary>
    /// 使用するブーストアイテムをセットする
    /// </summary>
    private void SetUseBoostItem()
    {
        // Builds a colon-separated list of the checked boost item ids in grid order and stores it
        // in BattleSelectedModel. Example: checked ids 101 and 205 give "101:205". With none
        // checked the list is empty.
        BattleSelectedModel bsm = BattleSelectedModel.Get();

        string list_str = string.Empty;
        foreach (Transform child in UseItemGrid.transform)
        {
            var script = child.gameObject.GetComponent<PartySelectBoostItemBaseController>();
            if (script != null)
            {
                if (script.isCheck)
                {
                    if (list_str.Length == 0)
                    {
                        list_str += String.Format("{0}", script.boostItemMstId);
                    }
                    else
                    {
                        list_str += String.Format(":{0}", script.boostItemMstId);
                    }
                }
            }
        }

        bsm.UseBoostItemList = list_str;
        Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(bsm);
    }

    private void OnReceiveSerifList(SerifListModel serifListModel)
    {
        // If the list has any dialogue, the conversation page is shown before the battle.
        // Otherwise the battle starts directly.
        if (serifListModel.serifList.Length > 0)
        {
            BattleSelectedModel bsm = BattleSelectedModel.Get();
            bsm.conversationState = BattleSelectedModel.ConversationState.Before;
			Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new ConversationPagePretask(), null);
        }
        else
        {
            PageSwitchUtility.GotoBattleScene();
        }
    }

    /// <summary>
    /// 「パーティ編成へ」ボタン押下時の処理です.
    /// </summary>
    public void OnPartyEditButtonClicked()
    {
		// Ignored while a start is in flight. The selected index is saved 1-based, because Start
		// treats 0 as nothing saved. Example: index 2 is saved as 3.
		if( isSendStart == false ){
			#region input lock
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			#endregion

            int i = UnityEngine.Mathf.Clamp(getSelectorIndex(), 0, 4);
            PlayerPrefs.SetInt("LastSelectedParty", i + 1);
            PlayerPrefs.Save();



			PartyRuntimeModel.Get().ShowPartner = true;

            PartyEditPageController.PageSettings = VIEW_TYPE_CHANGE;

			// The edit page is loaded with LoadType.Normal. If it is still loaded when this page's
			// Awake runs again, Awake destroys it.
			Singleton<PageSwitchManager>.Instance.SwitchPage( "party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new PartyEditPagePretask( VIEW_TYPE_CHANGE, true), null );
		}
    }

    /// <summary>
    /// Sets the BoxCollider of every party page to the argument exactly as given, so the default
    /// true enables all of them.
    /// </summary>
    public void DisableAllUnit(bool disable = true)
    {
        foreach (GameObject seg in Parties)
        {
            seg.GetComponent<BoxCollider>().enabled = disable;
        }
    }

    /// <summary>
    /// 「パーティ」ボタン押下時の処理です.
    /// </summary>
    /// <param name="sender"></param>
    public void OnPartyButtonClicked(GameObject sender)
    {
        // Ignored once the start button has been pressed. Otherwise the start button is held off
        // for 0.5 s and NGUI input is blocked for 0.5 s while the panel animates.
        if( IsQuestStartButtonPressed == true ) {
            return;
        }
        DisableStartButtonBetweenPartyTransition();

        StartCoroutine(DisableNguiCameraTemporary(0.5f));

        foreach (GameObject seg in PartyButton)
        {
            seg.GetComponent<UIButton>().isEnabled = true;
        }
        sender.GetComponent<UIButton>().isEnabled = false;

        int index = 0;
        // A name missing from partyDic leaves index at 0, because TryGetValue sets its out value
        // to the default, so the first party is selected.
        partyDic.TryGetValue(sender.name, out index);
        Panel.GetComponent<SelectorPanel>().GoIndex(index, false);

        CheckIndex();
    }

    /// <summary>
    /// After the wait, the mask is set to LAYER_DEFAULT no matter what it was before the call.
    /// </summary>
    private IEnumerator DisableNguiCameraTemporary(float time)
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        yield return new WaitForSeconds(time);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }

	/// <summary>
	/// レフトボタンクリック時の処理です.
	/// </summary>
	public void OnLeftButtonClicked()
	{
        if( IsQuestStartButtonPressed == true ) {
            return;
        }
        // GoLeft and GoRight move one step. The arrow that can no longer move is disabled by
        // CheckIndex.
        DisableStartButtonBetweenPartyTransition();
        Panel.GetComponent<SelectorPanel>().GoLeft();

        CheckIndex();
    }

	/// <summary>
	/// ライトボタンクリック時の処理です.
	/// </summary>
	public void OnRightButtonClicked()
	{
        if( IsQuestStartButtonPressed == true ) {
            return;
        }
        DisableStartButtonBetweenPartyTransition();

        Panel.GetComponent<SelectorPanel>().GoRight();

        CheckIndex();
    }

    /// <summary>
    /// Each call adds one pending re-enable. The collider comes back only when every pending wait
    /// has finished.
    /// </summary>
    private void DisableStartButtonBetweenPartyTransition()
    {
        StartButton.GetComponent<BoxCollider>().enabled = false;
        partyTransitionButtonPushedTimes++;
        StartCoroutine(EnableStartButtonAfterPartyTransition(0.5f));
    }

    private IEnumerator EnableStartButtonAfterPartyTransition(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        partyTransitionButtonPushedTimes--;
        if (partyTransitionButtonPushedTimes == 0)
        {
            StartButton.GetComponent<BoxCollider>().enabled = true;
            if (StartButton.GetComponentInChildren<UISprite>() != null)
            {
                StartButton.GetComponentInChildren<UISprite>().color = Color.white;
            }
        }
    }

	/// <summary>
	/// 画面更新時のメソッドです.
	/// </summary>
	public void CheckIndex()
	{
		// Marks a refresh as running so that a start attempt waiting at that moment stops instead
		// of reading a half-updated selection.
		isCheckIndex = true;

		// At index 0 only the left arrow is enabled, and at index 4 only the right arrow. Any
		// index in between enables both.
		int index = UnityEngine.Mathf.Clamp(getSelectorIndex(), 0, 4);
		if( index == 0 ){
			LeftButton.GetComponent<UIButton>().isEnabled = true;
			RightButton.GetComponent<UIButton>().isEnabled = false;
			RightButton.GetComponent<UIButton>().UpdateColor(false, true);
		}else if(index == 4){
			LeftButton.GetComponent<UIButton>().isEnabled = false;
			RightButton.GetComponent<UIButton>().isEnabled = true;
			LeftButton.GetComponent<UIButton>().UpdateColor(false, true);
		}else{
			LeftButton.GetComponent<UIButton>().isEnabled = true;
			RightButton.GetComponent<UIButton>().isEnabled = true;
		}
		foreach( GameObject seg in PartyButton )
		{
			seg.GetComponent<UIButton>().isEnabled = true;
		}
		// Turns on the toggle of the selected tab after every tab's button has been enabled.
		PartyButton[index].GetComponent<UIToggle>().value = true;

		//現在選択中のパーティの「party_data_id」をセットし直しておく
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// The start flow finds its party by this id, so each selection change must pass through
		// here.
		bsm.partyDataId = party_model[index].partyDataId;
		
		UpdateSkillStatus();
        UpdateCost();

        // A party with no regular unit hides the start button and shows NoPartyLabel instead.
        if (IsPartyEmpty())
        {
            this.NoPartyLabel.SetActive(true);
            this.StartButton.SetActive(false);
        }
        else
        {
            this.NoPartyLabel.SetActive(false);
            this.StartButton.SetActive(true);
        }

        // In the first quest tutorial the tab colliders are switched off again on every refresh.
        if (TutorialManager.IsFirstQuest())
        {
            foreach (GameObject seg in PartyButton)
            {
                seg.GetComponent<BoxCollider>().enabled = false;
            }
        }

        isCheckIndex = false;
	}

	/// <summary>
	/// 装備キャラクターのスキルステータス更新です.
	/// </summary>
	public void UpdateSkillStatus()
	{
		// The leader and partner labels are rewritten only when such a unit exists, so a party
		// without one keeps the previous text. "<br/>" is stripped from the skill statement, and
		// the [rrggbb]...[-] tags are NGUI colour markup.
		int partyNumber = UnityEngine.Mathf.Clamp(getSelectorIndex(), 0, 4);
		foreach( PartyUnitModel model in party_model[partyNumber].partyUnit ){
			if( model.isLeaderUnit == 1 ){
				if(model.leaderSkillName == null)
				{
                    LeaderSkillLabel.text = string.Empty;
				}
				else
				{
                    LeaderSkillLabel.text = string.Format("[ffd11b]{0}[-] : {1}", model.leaderSkillName, model.leaderSkillStatement.ToString().Replace("<br/>", String.Empty));
				}
			}
			if( model.isPartnerUnit == 1 ){
				// The partner's skill is shown only if PartyRuntimeModel marks the partner as a
				// friend. Otherwise a fixed message says the skill will not activate.
				if (PartyRuntimeModel.Get().isFriend)
				{
					PartnerSkillLabel.text = string.Format("[86d1b3]{0}[-] : {1}", model.leaderSkillName, model.leaderSkillStatement.ToString().Replace("<br/>", String.Empty));
				}
				else
				{
					PartnerSkillLabel.text = string.Format("フレンドでないため発動しません");
				}
			}
		}

	}

    /// <summary>
    /// コスト表示を更新する
    /// </summary>
    private void UpdateCost()
    {
        // Does nothing when no cost label is assigned. Example output: cost 30 against a limit of
        // 45 shows 30/45 after the coloured heading.
        if (CostLabel != null)
        {
            var cost = this.GetDeckCost();
            UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

            CostLabel.text = String.Format("[FCDDAD]総コスト[-]:{0}/{1}", cost, userDataModel.deckCost);
        }
    }

    /// <summary>
    /// 編成されているユニットがいるかどうか
    /// </summary>
    /// <returns>true:編成されていない false:編成されている</returns>
    public bool IsPartyEmpty()
    {
        // Only non-partner slots with unitMstId above 0 count, so a party holding only the partner
        // is reported as empty.
        int index = UnityEngine.Mathf.Clamp(getSelectorIndex(), 0, 4);
        for (int i = 0; i < 5; i++)
        {
            Transform child = Parties[index].transform.GetChild(0).FindChild("Unit_Sprite_BG_" + (i + 1));
            PartyUnitModel buf = child.gameObject.GetComponent<PartySelectBaseController>().model;
            if (buf.unitMstId > 0 && buf.isPartnerUnit == 0)
            { 
                return false; 
            }
        }

        //全部見たけど、見つからなった
        return true;
    }

    public void OnSkillPopupReturnButtonClicked()
    {
        // Reverses the popup input routing: main input comes back, the popup camera and footer
        // return to their normal layers, and the popup is hidden.
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        SkillPopup.SetActive(false);
    }

    public void OnSkillButtonClicked()
    {
        // Opens no popup. It asks every UnitStatusBaseController in the scene to refresh its name
        // type.
        var statusControllers = GameObject.FindObjectsOfType<UnitStatusBaseController>();
        foreach (var controllers in statusControllers)
        {
            controllers.RefreshNameType();
        }
    }

    public int GetLastSelectedParty()
    {
        // Returns 1-based values. 0 means none saved or already consumed by Start.
        return PlayerPrefs.GetInt("LastSelectedParty", 0);
    }

    public void DeleteLastSelectedParty()
    {
        PlayerPrefs.DeleteKey("LastSelectedParty");
    }

    public int GetLastUsedParty()
    {
        // Returns the 0-based index written by SaveLastUsedParty. With nothing saved it returns 0,
        // the first party.
        return PlayerPrefs.GetInt("LastUsedParty", 0);
    }

    public void SaveLastUsedParty()
    {
        // Clamped to 0..4 so that Start can index PartyButton with it safely.
        int lastindex = UnityEngine.Mathf.Clamp(getSelectorIndex(), 0, 4);
        PlayerPrefs.SetInt("LastUsedParty", lastindex);
        PlayerPrefs.Save();
    }

    public bool CheckPartyNotCleard(int index)
    {
        // Indices outside 0..4 return false. Otherwise the result is true only if the party has a
        // leader with unitMstId above 0.
        if (index < 0 || index > 4) { return false; }
        foreach (PartyUnitModel temp in party_model[index].partyUnit)
        {
            if (temp.isLeaderUnit == 1 && temp.unitMstId > 0)
            {
                return true;
            }
        }

        return false;
    }

    public void ShowWarningWindow(string title, string message)
    {
        //warning back disable
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;

        //閉じるボタン
        PopupCamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

        //警告内容を設定して表示
        WarningTitleLabel.text = title;
        WarningLabel.text = message;

        WarningWindow.SetActive(true);
    }

    /// <summary>
    /// Reverses ShowWarningWindow's input routing and hides the window.
    /// </summary>
    public void OnWarningReturnButtonClicked()
    {
        //警告非表示
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        //閉じるボタン
        PopupCamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        WarningWindow.SetActive(false);
    }

    /// <summary>
    /// Serializable so that the inspector can assign the two background sets.
    /// </summary>
    [System.Serializable]
    public class PartyBackgroudGroup
    {
        public GameObject[] BackItems; //メイン画面時の背景とか色々
        public GameObject TransBack;    //賢者の君へ画面の背景だけ
    }

    public PartyBackgroudGroup BackgroupGroup;

    /// <summary>
    /// 背景周りのアレコレ初期化
    /// </summary>
    public void InitBackgroundGroup()
    {
        //クエスト選択 or エリア選択から来た場合の処理
        bool isFromOtherPage = false;
        // Looks for a loaded quest selection or area page. If one exists, the default backgrounds
        // are swapped for TransBack and the quest select button is rebound to
        // OnPartySelectReturnButtonClicked.
        PageRoot[] pages = FindObjectsOfType<PageRoot>();
        foreach (PageRoot page in pages)
        {
            if (page.gameObject.name.Equals("quest_selection_page")
                || page.gameObject.name.StartsWith("area_page"))
            {
                isFromOtherPage = true;
                break;
            }
        }

        if (isFromOtherPage)
        {
            //賢者ページに変える
            foreach (GameObject tempobj in BackgroupGroup.BackItems)
            {
                tempobj.SetActive(false);
            }
            BackgroupGroup.TransBack.SetActive(true);

            //戻るボタンを賢者選択時専用に
            RegistUIButton(this.QuestSelectButton, "OnPartySelectReturnButtonClicked");

            // The friend selection page is hidden while this page is shown, and
            // OnPartySelectReturnButtonClicked brings it back.
            Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", false);

            #region fg area        
            // The area page's UI is hidden. The button choice is repeated here only when an area
            // page controller exists.
            var area_page_controller = FindObjectOfType<AreaPageController>();
            if (area_page_controller != null)
            {
                area_page_controller.charaIcon.SetActive(false);
                area_page_controller.SummonStoneLabel.transform.parent.gameObject.SetActive(false);
                area_page_controller.EventBanners.SetActive(false);
                area_page_controller.NextArrow.SetActive(false);

                switch (PageSeggings)
                {
                    case MATH_BATTLE_SETTINGS:
                        AreaSelectButton.SetActive(true);
                        QuestSelectButton.SetActive(false);
                        break;
                    case DEFAULT_SETTINGS:
                        AreaSelectButton.SetActive(false);
                        QuestSelectButton.SetActive(true);
                        break;
                }
            }
            #endregion
        }
    }

    public void OnPartySelectReturnButtonClicked()
    {
        // Reverses InitBackgroundGroup. This page is hidden, the friend selection page and its
        // camera return (the camera stays off during the first quest tutorial), the area page UI
        // is shown again, the runtime party model is cleared, and the page history is popped.
        Singleton<PageLoader>.Instance.SetPageActive("party_select_page", false);

        Singleton<PageLoader>.Instance.SetPageActive("friend_select_page", true);
        var fspc = FindObjectOfType<FriendSelectPageController>();
        if (fspc != null && !TutorialManager.IsFirstQuest())
        {
            fspc.EnableCamera();
        }

        #region fg area
        var area_page_controller = FindObjectOfType<AreaPageController>();
        if (area_page_controller != null)
        {
            area_page_controller.charaIcon.SetActive(true);
            area_page_controller.SummonStoneLabel.transform.parent.gameObject.SetActive(true);
            area_page_controller.EventBanners.SetActive(true);
            area_page_controller.NextArrow.SetActive(true);
        }
        #endregion

        var partyRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
        if (partyRuntimeModel != null)
        {
            Singleton<DataBase>.Instance.SetModel<PartyRuntimeModel>(null);
        }

        PageRoot.PopHistory();
    }
    
    /// <summary>
    /// 選択中のパーティのインデックスを取得する
    /// </summary>
    /// <returns></returns>
    private int getSelectorIndex()
    {
        // Returns the panel's Index with negative values raised to 0, and 0 when the panel or its
        // component is missing. The upper end is not limited here. Callers other than GetDeckCost
        // clamp the result to 4, so 7 becomes 4 there.
        int currentIndex = 0;
        if (Panel != null)
        {
            SelectorPanel SelectPanel = Panel.GetComponent<SelectorPanel>();
            if (SelectPanel != null)
            {
                currentIndex = SelectPanel.Index;

                //範囲内に収める!
                if (currentIndex < 0) { currentIndex = 0; }
            }
        }

        return currentIndex;
    }
}
