/*
 * Drives the summon top page, where tabs switch an embedded webview between summon and medal-shop
 * listings, and native popups confirm summons, medal trades and action-point resets. A tab handler
 * hides the webview, blocks input, slides the marker with iTween and stores the tab's ButtonId in
 * the shared SummonTopPageParamModel. When the slide ends, OnCompleteMoveTo loads the URL built by
 * createUrl. The webview page then calls ExecuteSummonStart or ExecuteMedalTradeStart, which fill
 * the shared Popup and open it one frame later. Its OK button either switches to the summon effect
 * page or sends a trade request. While any popup is up, the camera's eventReceiverMask and the
 * footer layer are moved off the page, and each close handler moves them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using Boomlagoon.JSON;
using System.Linq;

/// <summary>
/// Click handlers are passed to RegistUIButton as method-name strings, so renaming any handler
/// below also means changing the string that binds it.
/// </summary>
public class SummonTopPageController : UIControllerBase
{
    /// <summary>
    /// Title set by ConfirmSummon, which puts back the summon title after a medal trade has
    /// replaced TitleLabel's text.
    /// </summary>
    private const string DEFAULT_TITLE_LABEL = "召喚確認";

	#region define public properties
	/// <summary>
	/// Enabled at once in Awake, but bound to OnShopButtonClicked only after the 1.5 second wait in
	/// ButtonRegistration.
	/// </summary>
	public GameObject WorldHomeButton;
	
	/// <summary>
	/// Tab toggles: Button2, Button3 and Button4 select tabs with ButtonId 2, 3 and 4, and each tab
	/// handler turns the other three toggles off, Button1 included.
	/// </summary>
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;
	public GameObject Button4;
	/// <summary>
	/// Slid to local x 2, 231.5 or 461 for tabs 2, 3 and 4; the end of that tween is what calls
	/// OnCompleteMoveTo.
	/// </summary>
	public GameObject ButtonMark;
	/// <summary>
	/// Shown only in the first-normal-summon tutorial, one second after enable; StartPage hides it.
	/// </summary>
	public GameObject Panel3;
	public GameObject TutorialNormalButton;


	/// <summary>
	/// Slid to local x -142 for tab 2 and for the result list, and to 200 for tabs 3 and 4.
	/// </summary>
	public GameObject WorldSelector;
	
	/// <summary>
	/// Its eventReceiverMask is one bit chosen from Config layers: LAYER_NONE blocks all input
	/// during tweens and requests, LAYER_2DPOPUP lets only popups respond, and LAYER_DEFAULT
	/// returns input to the page.
	/// </summary>
	public UICamera NGUICamera;
    public NetUIController NetUICon;
	
	/// <summary>
	/// These three anchors are turned into screen points in StartPage to set the webview margins;
	/// TopRightResult is used instead of TopRight while the result list is visible.
	/// </summary>
	public GameObject BottomLeft;
	public GameObject TopRight;
    public GameObject TopRightResult;

    /// <summary>
    /// Header counters; the values are wrapped in NGUI colour tags by Init and again after a
    /// successful medal trade.
    /// </summary>
    public UILabel SummonStoneLabel;
    public UILabel SummonPointLabel;
    public UILabel MedalLabel;
    public UILabel UnitLabel;
	
	/// <summary>
	/// One confirm popup serves both summons and medal trades; its content and title are written
	/// before it is shown, and doType decides what its OK button does.
	/// </summary>
	public GameObject Popup;
    public GameObject PopupBackgroundLayer;
    public GameObject PopupOKButton;
	public GameObject PopupCancelButton;
    /// <summary>
    /// After a trade result only this button is shown; PopupCancelProcess hides it again and brings
    /// back OK and Cancel.
    /// </summary>
    public GameObject PopupReturnButton;
    public UILabel PopupContent;
    public UILabel TitleLabel;

    public GameObject UnitPresentPopup;
    public UILabel UnitPresentPopupUnitName;
    public GameObject UnitPresentPopupCancelButton;

        /// <summary>
        /// Set from the NetUIController in StartPage; WebviewStartLoading reads its WebviewLoader,
        /// so StartPage has to have run first.
        /// </summary>
        public GameObject webview;

	public GameObject PopupError;
	public UILabel PopupErrorMessage;
	public GameObject PopupErrorCloseButton;
	
	/// <summary>
	/// Two-step confirmation: APLabel1 shows first, and the first OK swaps it for APLabel2 before
	/// the second OK sends the request.
	/// </summary>
	public GameObject APResetPopup;
	public UILabel APLabel1;
	public UILabel APLabel2;
	public GameObject APResetOKButton;
	public GameObject APResetCancelButton;

	public string SummonConfirm;
	public string SummonX10Confirm;
 	public string NormalConfirm;
    public string NormalX10Confirm;
	
	/// <summary>
	/// Set from the webview's "type" value in ExecuteSummonStart and reset to Rare on every enable;
	/// copied into SummonSelectedModel on OK, except in the tutorial, which forces Normal.
	/// </summary>
	public SummonType type;
	
	/// <summary>
	/// Filled by ExecuteSummonStart; summonId and summonNum are handed to SummonEffectPagePretask
	/// when a summon is confirmed.
	/// </summary>
	public int summonId;
	public int summonNum;
	public bool summonCanExec;
	public int summonPrice;
	
	/// <summary>
	/// Filled by ExecuteMedalTradeStart; the id and trade count go into the tradeExec request, and
	/// the count and name are shown in the confirm text.
	/// </summary>
	public int medalShopMstId = 0;
	public int medalShopTradeNum = 0;
	public int useMedalNum = 0;
	public string medalShopMstName;

	public UICircle uiCircle;
	public GameObject[] circleItems;
	private GameObject selectedCircleItem;
	/// <summary>
	/// Its FirstItem's IsEvent flag seeds a new SummonTopPageParamModel, so tab 2 picks the event
	/// or area URL before any field is chosen.
	/// </summary>
	public SummonFieldSelectorController FieldSelectorController;
	public GameObject topButtonBg;
	public GameObject topLeftPanel;
	/// <summary>
	/// Template for result items: Awake places it under UIGrid when it has no parent, and
	/// CreateScrollItem clones it beside itself but never hands out the template itself.
	/// </summary>
	public GameObject UnitBase;
	/// <summary>
	/// UIGrid's grandparent is the result-list container; whether it is active decides which
	/// top-right anchor StartPage uses and is what WebviewStartLoading toggles.
	/// </summary>
	public GameObject UIGrid;
	public UILabel TopTitleLabel;

	/// <summary>
	/// Set when a popup opens during enable or from the result list. The next OnCompleteMoveTo
	/// clears it and returns early, so the tab slide started in OnEnable does not reopen the
	/// webview or give input back to the page.
	/// </summary>
	private bool isStartPopup;
	/// <summary>
	/// True while a summon result is on show; it makes createUrl return a result URL for ButtonId
	/// values other than 2 to 4 and lets CloseSummonResult do the real close.
	/// </summary>
	private bool isSummonResult;
	/// <summary>
	/// Set together with isSummonResult by ShowSummonResult; the first CloseSummonResult after that
	/// only clears this flag, and the second call closes the list.
	/// </summary>
	private bool isResultHistory;

	/// <summary>
	/// MedalShop only between ExecuteMedalTradeStart and the following OK or cancel, both of which
	/// set it back to Summon, so a later OK cannot send the trade again.
	/// </summary>
	private ExecType doType = ExecType.Summon;

    /// <summary>
    /// Tab query added to the medal URL after a successful trade; stays "card" until the webview
    /// sends a "tab" value.
    /// </summary>
    private string medal_tab = "card";

	#endregion

	/// <summary>
	/// OnDisable clears it and Init sets it, so Init runs again on every enable after a disable.
	/// </summary>
	private bool _init = false;

	#region define public constant
	/// <summary>
	/// ExecuteSummonStart maps the strings "rare", "rareX10", "normal", "normalX10" and "medal" to
	/// these values; World_Human has no string mapped to it there.
	/// </summary>
	public enum SummonType {
		Rare,
		RareX10,
		World_Human,
		Normal,
		NormalX10,
		Medal
	};

    private enum ExecType {
        MedalShop,
        Summon
    };

    #endregion

    #region define public methods
    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // A template with no parent is copied under UIGrid, so that CreateScrollItem always has a
        // parent whose children it can search.
        if(UnitBase.transform.parent == null)
        {
            UnitBase = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
        }

        // In the first-normal-summon tutorial the camera takes no input, only the tutorial button
        // and OK are bound, and the colliders of tabs 2 to 4 are turned off so the tab cannot be
        // changed.
        if(TutorialManager.IsFirstNormalSummon())
        {
		    if(NGUICamera != null) {
	                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		    }
		    if(TutorialNormalButton != null) {
		        RegistUIButton(TutorialNormalButton, "OnTutorialNormalButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		    }
		    if(PopupOKButton != null) {
		        RegistUIButton(PopupOKButton, "OnPopupOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		    }

            if(Button2 != null)
            {
                Button2.GetComponent<BoxCollider>().enabled = false;
            }
            if(Button3 != null)
            {
                Button3.GetComponent<BoxCollider>().enabled = false;
            }
            if(Button4 != null)
            {
                Button4.GetComponent<BoxCollider>().enabled = false;
            }
        }
        else
        {
            if(WorldHomeButton != null)
            {
                // The button is enabled at once, but clicks only reach OnShopButtonClicked once
                // the coroutine has bound it 1.5 seconds later.
                StartCoroutine(ButtonRegistration());
                WorldHomeButton.GetComponent<UIButton>().isEnabled = true;
            }
            if(Button1 != null)
            {
                RegistUIButton(Button1, "OnButton1Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            if(Button2 != null)
            {
                RegistUIButton(Button2, "OnButton2Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            if(Button3 != null)
            {
                RegistUIButton(Button3, "OnButton3Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            if(Button4 != null)
            {
                RegistUIButton(Button4, "OnButton4Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }

            if(PopupOKButton != null)
            {
                RegistUIButton(PopupOKButton, "OnPopupOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            if(PopupCancelButton != null)
            {
                RegistUIButton(PopupCancelButton, "OnPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01");
            }
            if(PopupBackgroundLayer != null)
            {
                RegistUIButton(PopupBackgroundLayer, "OnPopupBackgroundLayerClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            // Shares the cancel handler, so closing a trade result also runs PopupCancelProcess,
            // which restores the OK and Cancel buttons.
            if(PopupReturnButton != null)
            {
                RegistUIButton(PopupReturnButton, "OnPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
            }

            if(UnitPresentPopupCancelButton != null)
            {
                RegistUIButton(UnitPresentPopupCancelButton, "OnUnitPresentPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }

            if(PopupErrorCloseButton != null)
            {
                RegistUIButton(PopupErrorCloseButton, "OnPopupErrorCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            
            // The AP reset popup has its own OK and Cancel handlers, separate from the shared
            // Popup.
            if(APResetOKButton != null)
            {
                RegistUIButton(APResetOKButton, "OnAPResetOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
            if(APResetCancelButton != null)
            {
                RegistUIButton(APResetCancelButton, "OnAPResetCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
        }
    }

    private IEnumerator ButtonRegistration()
    {
        yield return new WaitForSeconds(1.5f);
        RegistUIButton(WorldHomeButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
    }

    // Use this for initialization
    void Start ()
	{
	}

	/// <summary>
	/// Order matters: Init refreshes the header and clears the result flags, then the result model
	/// is kept or dropped, then a tab is opened from the stored ButtonId. After that the tutorial,
	/// a pending present unit and a pending error are checked in that order, and the first that
	/// applies returns early.
	/// </summary>
	void OnEnable ()
	{
		SetAtlasTexture();

		if (!_init)
			Init();

		// The tab toggles are turned off now and back on one second later by the coroutine, which
		// is started by name so its bool argument is passed as the object parameter.
		SwitchToggleComponentStatus(false);
		StartCoroutine("SwitchToggleComponentStatusDelay", true);

        // If the inspector left it empty, the scene is searched for a NetUIController.
        if(NetUICon == null)
        {
            NetUICon = FindObjectOfType(typeof(NetUIController)) as NetUIController;
        }

        SummonResultModel SRModel = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
        if(SRModel != null)
        {
            isSummonResult = true;
            // The result list survives only on a return from the unit detail or summon effect page
            // with more than one unit: a 10-unit result from summon_effect_page is kept, a 1-unit
            // result is dropped.
            if(
                (PageRoot.PeekHistory() == "unit_detail_page" && SRModel.summonResultUnitList.Length > 1) ||
                (PageRoot.PeekHistory() == "summon_effect_page" && SRModel.summonResultUnitList.Length > 1)
            )
            {
                UIGrid.transform.parent.parent.gameObject.SetActive(true);
            }
            else
            {
                // isResultHistory is cleared first so that CloseSummonResult takes its full-close
                // branch, because isSummonResult was set to true just above.
                isResultHistory = false;
                Singleton<DataBase>.Instance.SetModel<SummonResultModel>(null);
                SRModel = null;
                CloseSummonResult();
            }
        }

        UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        // The webview starts here unless a present unit is waiting, in which case the present
        // popup below takes its place.
        if (!TutorialManager.IsFirstNormalSummon()) {
              if(unitSelectedModel == null || unitSelectedModel.unitMstModel == null || unitSelectedModel.unitMstModel.isPresent != true)
              {
                  StartPage(false);
              }
        }

        SummonTopPageParamModel model;

        if(TutorialManager.IsFirstNormalSummon())
        {
            AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_kingdom");
            if(bgm != null)
            {
                Singleton<SoundManager>.Instance.PlayBGM(bgm, true);
            }
        }

		model = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();

        // A stored ButtonId of 2, 3 or 4 reopens that tab; any other non-zero id matches no case
        // and opens nothing.
        if (model != null && model.ButtonId != 0)
        {
            switch (model.ButtonId)
            {
                case 2:
                    OnButton2Clicked();
                    break;
                case 3:
                    OnButton3Clicked();
                    break;
                case 4:
                    OnButton4Clicked();
                    break;
            }

        }
        else if (SRModel != null) 
        {
            //ショップページから戻った際に復元する
            model = ScriptableObject.CreateInstance<SummonTopPageParamModel>();
            // Coming back with a kept result and no stored tab, a new parameter model is made and
            // the result list is rebuilt; the template is hidden afterwards, and the clones made
            // by CreateScrollItem stay visible.
            model.IsEvent = FieldSelectorController.FirstItem.GetComponent<FieldIconBaseController>().IsEvent;
            Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);
            ShowSummonResult();
            UnitBase.SetActive(false);
        }
        else
        {
			model = ScriptableObject.CreateInstance<SummonTopPageParamModel>();
            model.IsEvent = FieldSelectorController.FirstItem.GetComponent<FieldIconBaseController>().IsEvent;
            Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);

            // On a fresh entry the default tab is 3 in the tutorial and 2 otherwise; either way
            // the tab handler sets ButtonId in the model stored just above.
            if (TutorialManager.IsFirstNormalSummon())
            {
                OnButton3Clicked();
            }
            else
            {
                OnButton2Clicked();
            }
        }
        // The summon type starts as Rare on every enable; a later ExecuteSummonStart overwrites
        // it.
        type = SummonType.Rare;

        if(TutorialManager.IsFirstNormalSummon())
        {
            // One second later the tutorial shows Panel3, reports the tutorial start to the server
            // and, once the connection finishes, opens the conversation page on top; the return
            // skips the present and error checks.
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () => {
                Panel3.SetActive(true);
	            TutorialManager.SetTutorialStatus(
	                TutorialManager.TutorialStatus.FirstNormalSummonStart,
	                (api) => {
	                  Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
	                    () => {
                            Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstNormalSummonStart, false)
                            );
                        }
                    );
                });
            });
            return;
        }
		// ユニットプレゼント
		if(unitSelectedModel != null && unitSelectedModel.unitMstModel != null && unitSelectedModel.unitMstModel.isPresent == true){
	        // A pending present unit is shown once: its name fills the popup, input moves to the
	        // popup layer and UnitSelectedModel is cleared, while isStartPopup keeps the tab slide
	        // from reopening the webview.
	        if (NetUICon != null && NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type)) {
	                NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
	        }
	
			// ユニットプレゼント名
	        UnitPresentPopupUnitName.text = unitSelectedModel.unitMstModel.name;
	        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	        UnitPresentPopup.SetActive(true);
			unitSelectedModel = null;
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
	
            isStartPopup = true;
            return;
		}

        // エラー
        OnErrorModel errorModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
        // willShowMessage is cleared and the model is saved back, so the same error is shown on
        // only one enable.
        if (errorModel != null && errorModel.willShowMessage) {
            if(NetUICon != null){
                NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
            }
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            PopupErrorMessage.text = errorModel.header.errorMessage;
            PopupError.SetActive(true);
            errorModel.willShowMessage = false;
            Singleton<DataBase>.Instance.SetModel<OnErrorModel>(errorModel);

            isStartPopup = true;
            return;
        }
	}

    /// <summary>
    /// unitPresentポップアップを表示
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void OnPresentUnitButtonClicked(GameObject sender){
        
        // Reached from result items registered for present units; the sender must carry a
        // UnitBaseController, whose Name fills the popup. isStartPopup is set even though no tab
        // slide follows, and the cancel handler clears it.
        UnitBaseController unitBaseController = sender.GetComponent<UnitBaseController>();

        if (NetUICon != null && NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type)) {
                NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        }

        // ユニットプレゼント名
        UnitPresentPopupUnitName.text = unitBaseController.Name;
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        UnitPresentPopup.SetActive(true);

        isStartPopup = true;
        return;
    }


    /// <summary>
    /// Enables the camera.
    /// </summary>
    public void EnableCamera ()
	{
		// Returns input to the page layer and the footer to its own layer, the same pair of steps
		// each popup close handler takes.
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
    {
		_init = false;
	}

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init()
    {
		// For tutorial step 14 or below, the unit counter shows a fixed 3 in place of unitCount;
		// with maxUnit 50 it reads 3/50 inside the colour tags.
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        //ヘッダ情報の更新
        if(userData != null)
        {
            SummonStoneLabel.text = string.Format("[ffd11b]{0}[-]個", userData.coin);
            MedalLabel.text = string.Format("[ffd11b]{0}[-]枚", userData.medal);
            SummonPointLabel.text = string.Format("[ffd11b]{0}[-]Sp", userData.gachaPoint);
            if(userData.tutorialStep <= 14) {
                UnitLabel.text = string.Format("[ffd11b]{0}[-]/{1}", 3, userData.maxUnit);
            } else {
                UnitLabel.text = string.Format("[ffd11b]{0}[-]/{1}", userData.unitCount, userData.maxUnit);
            }

        }

        // Both result flags are cleared here; OnEnable sets isSummonResult again straight after if
        // a result model is still stored.
        _init = true;
        isSummonResult = false;
        isResultHistory = false;
    }
	
	/// <summary>
	/// Starts the page.
	/// </summary>
	/// <param name="needReload">Need reload.</param>
	public void StartPage(bool needReload = false)
	{
		// Margins are left, top, right, bottom in screen pixels. Screen y counts from the bottom,
		// so the top margin is Screen.height minus the anchor's y plus 12: on a 1136x640 screen,
		// with BottomLeft at x 0 and the anchor at (1136, 540), the margins are 0, 112, 0, 0.
		Panel3.SetActive(false);

        if (NetUICon != null && NGUICamera != null)
        {
            Vector3 shift = Vector3.zero;
			// While the result list is visible the webview is cut off at TopRightResult, so it
			// sits below the list.
			if (UIGrid.transform.parent.parent.gameObject.activeSelf) {
                shift = TopRightResult.transform.position;
            } else {
                shift = TopRight.transform.position;
            }
            webview= NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            var webviewUicon = webview.GetComponent<WebviewUIController>();
            webviewUicon.SetFrameActive(false);
            var bottomLeftPos = NGUICamera.gameObject.camera.WorldToScreenPoint(BottomLeft.transform.position);
            var topRightPos = NGUICamera.gameObject.camera.WorldToScreenPoint(shift);
            var webviewLoader = webviewUicon.GetComponent<WebviewLoader>();
            webviewLoader.SetMargins((int)bottomLeftPos.x, (int)(Screen.height - topRightPos.y + 12), (int)(Screen.width - topRightPos.x), 0);
        }

        // Reloads whatever URL the loader last loaded, not the one built by createUrl.
        if(needReload)
		{
			WebviewLoader.LoadURL(WebviewLoader.Url);
		}
	}

    /// <summary>
    /// Runs the OK path directly; in the tutorial that path forces SummonType.Normal.
    /// </summary>
    public void OnTutorialNormalButtonClicked()
    {
        OnPopupOKButtonClicked();
    }

    /// <summary>
    /// Builds the result list from the stored SummonResultModel; the title carries the unit count,
    /// so 10 units give a 10 in front of the heading text.
    /// </summary>
    public void ShowSummonResult() {
        if(Popup.activeSelf) Popup.SetActive(false);

        // this.type は SummonTopPageController のユーザのアクションで切り替わるため変更しない
        Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();

        SummonResultModel model = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();

        isSummonResult = true;
        isResultHistory = true;
        this.topButtonBg.SetActive(false);
        this.topLeftPanel.SetActive(true);
        TopTitleLabel.text = string.Format("{0}連レア召喚結果",model.summonResultUnitList.Length);

        NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        iTween.MoveTo(WorldSelector, iTween.Hash("x", -142, "islocal", true, "time", 0.35f));

        // Present units open the present popup. Units whose sellInfo.unitDataId is 0 are greyed
        // out and their collider is turned off, so they take no clicks. All other units open unit
        // detail.
        for(int i = 0, size = model.summonResultUnitList.Length; i < size; i++)
        {
            var go = CreateScrollItem();
            if (go != null)
            {
                var unitBase = go.GetComponent<UnitBaseController>();
                if (unitBase != null)
                {
                    unitBase.UnitMstModel = model.summonResultUnitList[i];
                    unitBase.isSold = false;
                    unitBase.ShortName = unitBase.UnitMstModel.shortName;
                    unitBase.Init();
                    
                    if(unitBase.UnitMstModel.isPresent)
                    {
                        RegistUIButton(go, "OnPresentUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
                    }
                    else if(unitBase.UnitMstModel.sellInfo.unitDataId == 0)
                    {
                        RegistUIButton(go, "OnPresentUnitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
                        unitBase.grayOutSprite.SetActive(true);
                        go.collider.enabled = false;
                    }
                    else
                    {
                        RegistUIButton(go, "OnUnitDetailButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
                    }
                }
                // The index is appended to whatever name the item already has, so a reused item
                // named X0 that lands at index 2 becomes X02; OnUnitDetailButtonClicked stores
                // this name.
                go.name = go.name + i;
                go.SetActive(true); 
            }
        }
    }

    /// <summary>
    /// Two-stage close: right after ShowSummonResult both flags are true, so the first call only
    /// clears isResultHistory. The next call drops the result model, restores the top bar, hides
    /// the list, restarts the webview and switches to tab 2.
    /// </summary>
    public void CloseSummonResult(){
		if ( this.isResultHistory ) {
			this.isResultHistory = false;
		} else if(isSummonResult) {
            isSummonResult = false;
            Singleton<DataBase>.Instance.SetModel<SummonResultModel>(null);
			this.topButtonBg.SetActive(true);
            this.topLeftPanel.SetActive(false);
			UIGrid.transform.parent.parent.gameObject.SetActive(false);
            StartPage(false);
            OnButton2Clicked();
        }
    }

	#region define on ButtonControlHandler
	/// <summary>
	/// Each tab handler follows the same pattern: close the popup, hide the webview and block
	/// input, then slide the marker; the page comes back only in OnCompleteMoveTo. It reads the
	/// SummonTopPageParamModel stored in the DataBase and writes its ButtonId back for createUrl
	/// and the next enable.
	/// </summary>
	public void OnButton2Clicked()
    {
        if(Popup.activeSelf) Popup.SetActive(false);

        NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        // iTween sends OnCompleteMoveTo to this gameObject when the 0.35 second slide ends.
        iTween.MoveTo(ButtonMark, iTween.Hash("x", 2, "islocal", true, "time", 0.35f, "oncomplete", "OnCompleteMoveTo", "oncompletetarget", gameObject));
        iTween.MoveTo(WorldSelector, iTween.Hash("x", -142, "islocal", true, "time", 0.35f));
        Button2.GetComponent<UIToggle>().value = true;
        Button1.GetComponent<UIToggle>().value = Button3.GetComponent<UIToggle>().value = Button4.GetComponent<UIToggle>().value = false;

        SummonTopPageParamModel SummonTopModel = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
        SummonTopModel.ButtonId = 2;
        Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(SummonTopModel);
    }

    public void OnButton3Clicked()
    {
        if(Popup.activeSelf) Popup.SetActive(false);

        NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        iTween.MoveTo(ButtonMark, iTween.Hash("x", 231.5f, "islocal", true, "time", 0.35f, "oncomplete", "OnCompleteMoveTo", "oncompletetarget", gameObject));
        iTween.MoveTo(WorldSelector, iTween.Hash("x", 200, "islocal", true, "time", 0.35f));
        Button3.GetComponent<UIToggle>().value = true;
        Button1.GetComponent<UIToggle>().value = Button2.GetComponent<UIToggle>().value = Button4.GetComponent<UIToggle>().value = false;

        SummonTopPageParamModel SummonTopModel = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
        SummonTopModel.ButtonId = 3;
        Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(SummonTopModel);
    }
	
	public void OnButton4Clicked()
    {
        if(Popup.activeSelf) Popup.SetActive(false);

        NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        iTween.MoveTo(ButtonMark, iTween.Hash("x", 461, "islocal", true, "time", 0.35f, "oncomplete", "OnCompleteMoveTo", "oncompletetarget", gameObject));
        iTween.MoveTo(WorldSelector, iTween.Hash("x", 200, "islocal", true, "time", 0.35f));
        Button4.GetComponent<UIToggle>().value = true;
        Button1.GetComponent<UIToggle>().value = Button2.GetComponent<UIToggle>().value = Button3.GetComponent<UIToggle>().value = false;

        SummonTopPageParamModel SummonTopModel = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
        SummonTopModel.ButtonId = 4;
        Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(SummonTopModel);
    }

    /// <summary>
    /// The first slide that ends after a popup has opened is swallowed here, so the popup keeps
    /// input. In the tutorial no URL is loaded, but OnMaybeCompleteLoad still runs.
    /// </summary>
    private void OnCompleteMoveTo()
    {
        if(isStartPopup)
        {
            isStartPopup = false;
            return;
        }

        if(!TutorialManager.IsFirstNormalSummon())
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewLoader.LoadURL(createUrl());
        }
        StartCoroutine("OnMaybeCompleteLoad");
	}

    IEnumerator OnMaybeCompleteLoad()
    {
        // Input comes back 0.2 seconds after the load starts; in the tutorial the camera stays
        // blocked and only the footer layer is restored.
        yield return new WaitForSeconds(0.2f);

        if(!TutorialManager.IsFirstNormalSummon())
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    private void ChangeToggleScriptActiveState(bool active)
    {
        Button1.GetComponent<UIToggle>().enabled = active;
        Button2.GetComponent<UIToggle>().enabled = active;
        Button3.GetComponent<UIToggle>().enabled = active;
        Button4.GetComponent<UIToggle>().enabled = active;
    }
	#endregion

    #region define on PopupHandler
	/// <summary>
	/// Input is blocked first. For a medal trade the request carries the shop id, the trade count
	/// and a Unix timestamp, for example /item/tradeExec?id=7&amp;num=1&amp;ts=... with the current
	/// time. Otherwise the selected summon is stored, the old result cleared and the effect page
	/// loaded.
	/// </summary>
	public void OnPopupOKButtonClicked()
    {
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        if(doType == ExecType.MedalShop) {
            Popup.SetActive(false);
            int now = DateTimeUtility.GetUnixTimeStampNow();
            var uri = string.Format("/item/tradeExec?id={0}&num={1}&ts={2}", medalShopMstId, medalShopTradeNum, now);
            var data = MsgPackDataAPI.CreateConnection<MedalShopTradeResultRes>(
                uri,
                OnReceiveMedalShopTradeResult
                );
            Singleton<BasicConnectionUtility>.Instance.StartConnection(
                data,
                null,
                PageSwitchManager.Effect.None
                );
            doType = ExecType.Summon;
        } else {
            SummonSelectedModel model = ScriptableObject.CreateInstance<SummonSelectedModel>();
            if(TutorialManager.IsFirstNormalSummon())
            {
                model.type = SummonType.Normal;
            }
            else
            {
                model.type = type;
            }
            Singleton<DataBase>.Instance.SetModel<SummonSelectedModel>(model);

            UnitTopPageParamModel unitTopModel = Singleton<DataBase>.Instance.GetModel<UnitTopPageParamModel>();
		    // The Unity object check is true for a missing model as well as a destroyed one, and
		    // either case gets a new instance.
		    if (!unitTopModel) {
			    unitTopModel = ScriptableObject.CreateInstance<UnitTopPageParamModel>();
		    }
		    unitTopModel.returnTo = PageName.Null;
		    Singleton<DataBase>.Instance.SetModel<UnitTopPageParamModel>(unitTopModel);

            //召喚前に召喚結果の情報は削除しておく
            Singleton<DataBase>.Instance.SetModel<SummonResultModel>(null);

            Singleton<PageSwitchManager>.Instance.SwitchPage("summon_effect_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonEffectPagePretask(summonId, summonNum));

            Popup.SetActive(false);
            if(NetUICon != null)
            {
                NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
            }
        }
	}

    public void OnUnitPresentPopupCancelButtonClicked()
    {
        UnitPresentPopup.SetActive(false);
        // A popup opened from the result list has no tab tween to take the flag, so it is dropped
        // here.
        isStartPopup = false;
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        // Passing true reloads the webview's last URL after the present popup closes.
        StartPage(true);
    }

    /// <summary>
    /// The popup is shown again in its result form with only the return button. On success the
    /// stored user data, header counters and medal page are refreshed. On failure only the server's
    /// message is shown.
    /// </summary>
    private void OnReceiveMedalShopTradeResult(MedalShopTradeResultRes res) {
        Popup.SetActive(true);
        PopupOKButton.SetActive(false);
        PopupCancelButton.SetActive(false);
        PopupReturnButton.SetActive(true);
        if(res.header.IsSuccess()) {
            // A trade that adds a unit (unitDataId not 0) marks the unit list, when one is kept,
            // for a refetch.
            if(res.medalShopTradeResult.addUnitDetail.unitDataId != 0) {
                var userModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
                if (userModel != null) userModel.needGetApi = true;
            }
            Singleton<DataBase>.Instance.SetModel<MedalShopTradeResultModel>(res.medalShopTradeResult);
            Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.medalShopTradeResult.userData);
            PopupContent.text = UILabelUtility.ReplaceNewLine(res.medalShopTradeResult.info);
            TitleLabel.text = "交換確認";

            // Reloads the medal listing on the tab the webview reported when the trade started.
            WebviewLoader.LoadURL(WebviewConfig.SUMMON_URL_MEDAL + "?tab=" + medal_tab);

            SummonStoneLabel.text = string.Format("[ffd11b]{0}[-]個", res.medalShopTradeResult.userData.coin);
            MedalLabel.text = string.Format("[ffd11b]{0}[-]枚", res.medalShopTradeResult.userData.medal);
            SummonPointLabel.text = string.Format("[ffd11b]{0}[-]Sp", res.medalShopTradeResult.userData.gachaPoint);
            UnitLabel.text = string.Format("[ffd11b]{0}[-]/{1}", res.medalShopTradeResult.userData.unitCount, res.medalShopTradeResult.userData.maxUnit);
        } else {
            Debug.LogWarning(string.Concat("server error: [", res.header.status, "]", res.header.errorMessage));
            PopupContent.text = res.header.errorMessage;
            TitleLabel.text = "交換確認";
        }
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnPopupCancelButtonClicked()
    {
        PopupCancelProcess();
    }
    
    public void OnPopupBackgroundLayerClicked()
    {
        PopupCancelProcess();
    }
    
    /// <summary>
    /// The cancel, background and return buttons all arrive here: the action is reset to Summon,
    /// the button set restored and the last webview URL reloaded.
    /// </summary>
    private void PopupCancelProcess()
    {
        doType = ExecType.Summon;
        Popup.SetActive(false);
        if(NetUICon != null)
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
        }
        if(NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        PopupReturnButton.SetActive(false);
        PopupOKButton.SetActive(true);
        PopupCancelButton.SetActive(true);

        WebviewLoader.LoadURL(WebviewLoader.Url);
    }
	
	public void OnPopupErrorCloseButtonClicked()
	{
		PopupError.SetActive(false);
		// Shown on a return to the result list, it has no tab tween to take the flag either.
		isStartPopup = false;
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		// StartPage(true) rebuilds the webview margins and reloads the last URL.
		StartPage(true);
	}
	
	#endregion

    /// <summary>
    /// /summon（JS）からの
    /// 召喚ダイアログ表示
    /// の呼び出し
    /// </summary>
    public void ConfirmSummon()
    {
		// Reached one frame after ExecuteSummonStart, once PopupContent holds the summon text; the
		// title is reset because a medal trade may have replaced it.
		Singleton<SoundManager>.Instance.PlaySE("push01");
		
        if(NetUICon != null)
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        }
        if(NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        Popup.SetActive(true);
        TitleLabel.text = DEFAULT_TITLE_LABEL;
    }

    /// <summary>
    /// Reads the trade from the webview's JSON; the item name arrives Base64-encoded as UTF-8.
    /// </summary>
    public void ExecuteMedalTradeStart(JSONObject data) {
        medalShopMstId = data.GetInt("medal_shop_mst_id");
        medalShopTradeNum = data.GetInt("medal_shop_trade_num");
        useMedalNum = data.GetInt("use_medal_num");
        medal_tab = data.GetString("tab");

        // Base64ででコードされているので、デコードして表示する
        medalShopMstName = Encoding.UTF8.GetString(Convert.FromBase64String(data.GetString("medal_shop_mst_name")));

        // Shop id 4 opens the AP reset window one frame later and returns before doType changes,
        // so that path never sends tradeExec.
        if(medalShopMstId == 4){
                if (Singleton<CoroutineUtility>.Instance != null) {
                    Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
                        ShowAPResetWindow();
                    });
                }
            return;
        }

        // The action is switched before the popup opens, so the OK button sends a trade and not a
        // summon.
        doType = ExecType.MedalShop;

        TitleLabel.text = "交換確認";
        PopupContent.text = string.Format("{0}とメダル{1}枚{2}を交換しますか？",
            medalShopMstName, useMedalNum, Environment.NewLine
        );
        
        // The popup is opened one frame later through CoroutineUtility; if that singleton is
        // missing, doType is still MedalShop but no popup appears.
        if(Singleton<CoroutineUtility>.Instance != null) {
            Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
            {
                ConfirmTradeMedal();
            });
        }
    }

    /// <summary>
    /// /summon（JS）からの
    /// 交換ダイアログ表示
    /// の呼び出し
    /// </summary>
    public void ConfirmTradeMedal() {
        // Only shows the popup and moves input to it; the title and content were already set by
        // ExecuteMedalTradeStart.
        Popup.SetActive(true);
        if(NetUICon != null)
    	{
        	NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
    	}
        if(NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// /summon（JS）からの
    /// 召喚パラメータ（赤い石いくつ持ってるか？とかみたいなもの）
    /// を受け取る
    /// </summary>
    public void ExecuteSummonStart(JSONObject data)
    {
        summonId = data.GetInt("summon_mst_id");     // ガチャ番号
        summonNum = data.GetInt("num");              // 何回ガチャ（1、10）
        summonPrice = data.GetInt("price");          // いくつの石消費するか
        summonCanExec = data.GetBoolean("can_exec"); // 召喚石もってるか？
        // The name is optional: with no "name" key it stays an empty string, otherwise it is
        // Base64 UTF-8 decoded.
        string name = string.Empty;
        if(data.GetString("name")!=null){
            name = Encoding.UTF8.GetString(Convert.FromBase64String(data.GetString("name")));
        }
        // 以下召喚ボタンを押した際のポップアップの文字列生成
        string type = data.GetString("type");
        // Each known type string sets this.type and the confirm text; the rare types include the
        // decoded name and the stone count, the normal types the point cost. Any other string
        // leaves both the type and PopupContent as they were.
        switch (type){
        case "rare":
                this.type = SummonType.Rare;
            PopupContent.text = string.Format("{0}{1}{2}を{3}{4}消費します{5}よろしいですか",
                name, Environment.NewLine, "召喚石", data.GetInt("price"), "個", Environment.NewLine
            );
            break;
        case "rareX10":
            this.type = SummonType.RareX10;
            PopupContent.text = string.Format("{0}{1}{2}を{3}{4}消費します{5}よろしいですか",
                name, Environment.NewLine, "召喚石", data.GetInt("price"), "個", Environment.NewLine
            );
            break;
        case "normal":
            this.type = SummonType.Normal;
            PopupContent.text = string.Format("{0}を{1}{2}消費します{3}よろしいですか",
                "サモンポイント", data.GetInt("price"), "Sp", Environment.NewLine
            );
            break;
        case "normalX10":
            this.type = SummonType.NormalX10;
            PopupContent.text = string.Format("{0}を{1}{2}消費します{3}よろしいですか",
                "サモンポイント", data.GetInt("price"), "Sp", Environment.NewLine
            );
            break;
        case "medal":
            this.type = SummonType.Medal;
            string price=data.GetInt("price").ToString();
            PopupContent.text = string.Format("メダルを{0}枚消費します{1}よろしいですか",
                price, Environment.NewLine
            );
            break;
        }
        // The confirm popup opens one frame later, after the popup text has been written.
        if(Singleton<CoroutineUtility>.Instance != null) {
            Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
                ConfirmSummon();
            });
        }

    }

    /// <summary>
    /// ショップボタンをタップした時
    /// </summary>
    public void OnShopButtonClicked()
    {
        if(NetUICon != null)
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        }
        // The camera object is turned off before the page switch, so this page takes no more
        // input.
        NGUICamera.gameObject.SetActive(false);
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask());
    }
	#endregion
	
	public void RegistRotationPanelContent(int id)
    {
    }

    public void OnRotationPanelContentSelected(GameObject sender)
    {

        // Senders without a UIRotationPanelContent are ignored. Otherwise the field id and event
        // flag are stored and used by createUrl: field 12 with IsEvent false on tab 2 loads
        // SUMMON_URL_AREA?id=12.
        UIRotationPanelContent contentController = sender.GetComponent<UIRotationPanelContent>();
        if(contentController == null) return;

        SummonTopPageParamModel model = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
        
        model.RotationPanelContentFieldId = sender.GetComponent<FieldIconBaseController>().FieldId;
        model.IsEvent = sender.GetComponent<FieldIconBaseController>().IsEvent;
        Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);

        CloseSummonResult();
        WebviewLoader.LoadURL(createUrl());
    }

    public void OnRotationPanelContentUnSelected(GameObject sender)
    {
    }

	/// <summary>
	/// Shows the first of the two AP labels and moves input to the popup layer.
	/// </summary>
	public void ShowAPResetWindow()
	{
		APResetPopup.SetActive(true);
		APLabel1.gameObject.SetActive(true);
		APLabel2.gameObject.SetActive(false);
        if(NetUICon != null)
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        }
        if(NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	public void OnAPResetOKButtonClicked()
	{
		// The first OK only swaps the labels; the request is sent on the second OK.
		if(APLabel1.gameObject.activeSelf)
		{
			APLabel1.gameObject.SetActive(false);
			APLabel2.gameObject.SetActive(true);
		}
		else
		{
			//ApiRequest
			ResetAP();
		}
	}
	
	public void ResetAP()
    {
        // The request carries only a Unix timestamp; the reply is handled in
        // OnReceiveAPResetTradeResult, and OntradeAPResetFinish is handed over as the connection's
        // finish callback.
        int now = DateTimeUtility.GetUnixTimeStampNow();
        var uri = string.Format("/item/tradeAPReset?ts={0}", now);
        var data = MsgPackDataAPI.CreateConnection<MedalShopTradeResultRes>(
            uri,
            OnReceiveAPResetTradeResult
            );
        Singleton<BasicConnectionUtility>.Instance.StartConnection(
            data,
            OntradeAPResetFinish,
            PageSwitchManager.Effect.None
            );
	}

	/// <summary>
	/// The popup closes only when the reply succeeds; a failure is only logged.
	/// </summary>
	private void OnReceiveAPResetTradeResult(MedalShopTradeResultRes res){
		// resに対する処理
        if(res.header.IsSuccess()) {
			APResetPopup.SetActive(false);
        } else {
            Debug.LogWarning(string.Concat("server error: [", res.header.status, "]", res.header.errorMessage));
		}
	}

	private void OntradeAPResetFinish()
	{
		// The cached user data is deleted and the pentagram page's static settings are set before
		// switching to it.
		Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();

        PentagramPageController.PageSettings = 3;
        PentagramPageController.pentagramBGMToPlay = 0;
        Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask());
	}

    public void OnAPResetCancelButtonClicked()
	{
		// Closes the AP popup, returns input to the page and reloads the last webview URL.
		APResetPopup.SetActive(false);
		
        if(NetUICon != null)
        {
            NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
        }
        if(NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        WebviewLoader.LoadURL(WebviewLoader.Url);
	}

    /// <summary>
    /// ButtonId 2 builds an event or area URL with the stored field id, and 3 and 4 give fixed
    /// URLs. Any other id gives a result URL only while isSummonResult is true, and otherwise an
    /// empty string; for example id 0, IsEvent true and field 5 give SUMMON_URL_EVENT_RESULT?id=5.
    /// </summary>
    private string createUrl()
    {
        string url = String.Empty;

        SummonTopPageParamModel model = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
        switch (model.ButtonId)
        {
            case 2:
                if (model.IsEvent) {
                    url = String.Format("{0}?id={1}", WebviewConfig.SUMMON_URL_EVENT, model.RotationPanelContentFieldId);
                }else{
                    url = String.Format("{0}?id={1}", WebviewConfig.SUMMON_URL_AREA, model.RotationPanelContentFieldId);
                }
                break;
            case 3:
                url = WebviewConfig.SUMMON_URL_NORMAL;
                break;
            case 4:
                url = WebviewConfig.SUMMON_URL_MEDAL;
                break;
            default:
                if (isSummonResult) {
                    if (model.IsEvent) {
                        url = String.Format("{0}?id={1}", WebviewConfig.SUMMON_URL_EVENT_RESULT, model.RotationPanelContentFieldId);
                    }else{
                        url = String.Format("{0}?id={1}", WebviewConfig.SUMMON_URL_AREA_RESULT, model.RotationPanelContentFieldId);
                    }                    
                }
                break;
        }

        return url;
    }

	//  ネイティブ遷移直前
    private void WebviewStartLoading(){
        // Blocks input. During a result, it flips the result container's active state, reruns
        // StartPage so the margins follow the other anchor, and reinitialises the webview loader.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        if ( isSummonResult ) {
            //連召結果一覧を閉じる
            UIGrid.transform.parent.parent.gameObject.SetActive( ! UIGrid.transform.parent.parent.gameObject.activeSelf );
            //＋ボタンの位置戻して
            StartPage(false);
            //Web周辺情報の再取得する
            WebviewLoader loader = webview.GetComponent<WebviewLoader>();
            loader.Init();
        }
    }

    //  ネイティブ遷移直後
    private void WebviewFinishLoading(){
        // Returns input to the page and the footer to its layer once loading ends.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }


	/// <summary>
	/// Started by name from OnEnable with true, turning the tab toggles back on one second after
	/// they were turned off.
	/// </summary>
	private IEnumerator SwitchToggleComponentStatusDelay(bool status)
	{
		yield return new WaitForSeconds(1.0f);
		SwitchToggleComponentStatus(status);
	}

	private void SwitchToggleComponentStatus(bool status)
	{
		Button1.GetComponent<UIToggle>().enabled = status;
		Button2.GetComponent<UIToggle>().enabled = status;
		Button3.GetComponent<UIToggle>().enabled = status;
		Button4.GetComponent<UIToggle>().enabled = status;
    }

    /// <summary>
	/// 利用できるユニットベースを再利用またはインスタンス化して返却する
	/// 引数なしで実行した場合は再利用する
	/// </summary>
	/// <returns>
	/// 再利用対象のユニットベース
	/// 無ければ新たにインスタンス化したものを返却
	/// </returns>
	public GameObject CreateScrollItem()
	{
		// The first inactive child other than the template is reactivated and reused; only when
		// none is left is a new clone added. With 3 inactive clones and 10 results, 3 are reused
		// and 7 are created.
		GameObject ret = null;

		foreach (Transform child in UnitBase.transform.parent) 
		{
			if( child.gameObject.activeSelf == false && child.gameObject != UnitBase)
			{
				child.gameObject.SetActive(true);
				ret = child.gameObject;
				break;
			}
		}

		if(ret == null)
		{
			ret = NGUITools.AddChild(UnitBase.transform.parent.gameObject, UnitBase);
		}
		return ret;
	}

	/// <summary>
	/// Raises the unit detail button clicked event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnUnitDetailButtonClicked(GameObject sender)
	{
        // fromSummon and the sender's name are stored for the unit detail page; returning from
        // unit_detail_page is one of the cases in which OnEnable keeps the result list.
        if(NetUICon != null && NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type))
		{
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}

        UnitSelectedModel model = ScriptableObject.CreateInstance<UnitSelectedModel>();
		model.unit = sender;
		model.senderObjectName = sender.name.ToString();
		model.unitMstModel = sender.GetComponent<UnitBaseController>().UnitMstModel;
		model.fromSummon = true;
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(model);

		UnitDetailPageParamModel unitDetailModel = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
		if (!unitDetailModel) {
			unitDetailModel = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
		}
		unitDetailModel.returnTo = PageName.Null;
		Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(unitDetailModel);

        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(true));
	}
}
