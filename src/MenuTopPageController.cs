/*
 * Drives the main menu top page: it wires its buttons to click handlers, and each handler either
 * moves to another page through PageSwitchManager or opens a web view overlay. Awake decides which
 * buttons respond, holding back Home and Materia while TutorialManager says they are not yet open.
 * During the first-material tutorial it returns before any other button is registered. The
 * handlers share one lock: setting NGUICamera's eventReceiverMask to the none layer makes later
 * clicks return early until something sets the mask back, such as EnableCamera after a web view
 * closes. IsInviteEnabled, built on CompareVersion, decides whether the present button acts as an
 * invitation button, both for the sprite and label set in OnEnable and for the page
 * OnPresentButtonClicked opens.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// メインメニューこのページ Controller
/// </summary>
public class MenuTopPageController : UIControllerBase
{

    /// <summary>
    /// Any button field may be left unassigned; Awake skips a null field, so that button simply
    /// gets no handler.
    /// </summary>
    public GameObject HomeButton;
    public GameObject StoryButton;
    public GameObject InfoButton;
    public GameObject PlayerButton;
    public GameObject HelpButton;
    public GameObject UnitButton;
    public GameObject PresentButton;
	/// <summary>
	/// These two must be assigned whenever invites can be enabled, because OnEnable writes the
	/// invitation sprite and label into them in that case.
	/// </summary>
	public UISprite PresentButtonSprite;
	public UILabel PresentButtonLabel;
    public GameObject SerialCodeButton;
    public GameObject LinkButton;
    public GameObject MigrationButton;
    public GameObject SettingButton;
    public GameObject DLButton;
    public GameObject AgreementButton;
    public GameObject MateriaButton;
    public GameObject PentagramButton;
    public GameObject CreditButton;
    public GameObject EvolutionMaterialsButton;
    public GameObject BoostItemButton;
    public GameObject MissionButton;

    //禁止click操作に必要
    public UICamera NGUICamera;
    /// <summary>
    /// May be set in the inspector; Start searches the scene only when it was left empty. Info,
    /// Help and RedirectPage use it to show or hide the web view.
    /// </summary>
    public NetUIController NetUICon;

    void Awake ()
    {
        // During the first-material tutorial only the Materia button gets a handler, and its
        // collider is switched off so it cannot be tapped yet; the early return leaves every other
        // button unregistered by this method.
        if(TutorialManager.IsFirstMaterial())
        {
            if(MateriaButton != null)
            {
                MateriaButton.GetComponent<BoxCollider>().enabled = false;
                RegistUIButton(MateriaButton, "OnMateriaButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            return;
        }
        // ボタンの登録を行う.
        if ( HomeButton != null )
        {
            // Home stays unregistered and grayed until the tutorial allows it; when allowed,
            // ButtonRegistration registers it one second later rather than at once.
            if( !TutorialManager.CanOpenHome() )
            {
                UnregistUIButton(HomeButton);
                HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
            } else
            {
                StartCoroutine(ButtonRegistration());
            }
        }
        if ( StoryButton != null )
        {
            RegistUIButton( StoryButton, "OnStoryButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( InfoButton != null )
        {
            RegistUIButton( InfoButton, "OnInfoButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( PlayerButton != null )
        {
            RegistUIButton( PlayerButton, "OnPlayerButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( HelpButton != null )
        {
            RegistUIButton( HelpButton, "OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( UnitButton != null )
        {
            RegistUIButton( UnitButton, "OnUnitButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( LinkButton != null )
        {
            RegistUIButton( LinkButton, "OnLinkButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( MigrationButton != null )
        {
            RegistUIButton( MigrationButton, "OnMigrationButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( SettingButton != null )
        {
            RegistUIButton( SettingButton, "OnSettingButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( DLButton != null )
        {
            RegistUIButton( DLButton, "OnDLButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( AgreementButton != null )
        {
            RegistUIButton( AgreementButton, "OnAgreementButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( MateriaButton != null )
        {
            // Materia follows the same tutorial gate as Home, but when allowed it is registered
            // immediately.
            if( TutorialManager.CanOpenMaterial() )
            {
                RegistUIButton( MateriaButton, "OnMateriaButtonClicked", UIButtonMessage.Trigger.OnClick );
            } else
            {
                UnregistUIButton(MateriaButton);
                MateriaButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
        }
        if ( PresentButton != null )
        {
            RegistUIButton( PresentButton, "OnPresentButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( SerialCodeButton != null )
        {
            RegistUIButton( SerialCodeButton, "OnSerialCodeButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( PentagramButton != null ) {
            RegistUIButton( PentagramButton, "OnPentagramButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( CreditButton != null ) {
            RegistUIButton( CreditButton, "OnCreditButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( EvolutionMaterialsButton != null ) {
            RegistUIButton( EvolutionMaterialsButton, "OnEvolutionMaterialsButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( BoostItemButton != null ) {
            RegistUIButton( BoostItemButton, "OnBoostItemButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
        if ( MissionButton != null ) {
            RegistUIButton( MissionButton, "OnMissionButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
    }
    void Start()
    {
        // Only searches when the inspector left the field empty, taking the first NetUIController
        // FindObjectOfType returns.
        if( NetUICon == null )
        {
            NetUICon = GameObject.FindObjectOfType<NetUIController>();
        }
    }
    
    /// <summary>
    /// 起動の時
    /// </summary>
    void OnEnable ()
    {
        // ATLASのTEXTUREを取得
        SetAtlasTexture();
        
        // 初回マテリアルのチュートリアル表示
        if (TutorialManager.IsFirstMaterial())
        {
            // The tutorial status is recorded first, and the overlay page is opened only inside
            // the callback. It opens with LoadType.Additional, unlike the Clean loads the button
            // handlers use.
            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstMaterialStart, (api) =>
            {
                TutorialManager.ppt_id = 416;
                PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
            });
        }
		// This is the same test OnPresentButtonClicked uses, so while the menu model is unchanged
		// the button's look matches the page it opens.
		if (IsInviteEnabled ()) {
			PresentButtonSprite.spriteName = "btn_invitation";
			PresentButtonLabel.text = string.Format ("招待", Environment.NewLine);
		}
    }
    
    /// <summary>
    /// Home Button Registration
    /// </summary>
    IEnumerator ButtonRegistration()
    {
        // Because of this one-second wait, a tap on Home right after the page appears has no
        // handler yet.
        yield return new WaitForSeconds(1);
        RegistUIButton( HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick );
    }
    
    /// <summary>
    /// 「Home」ボタンが押されたの時
    /// </summary>
    public void OnHomeButtonClicked()
    {
        // Home is the only handler that disables its own collider, and it does so before the lock
        // check, so even a tap that the lock turns away leaves Home unclickable.
        HomeButton.GetComponent<BoxCollider>().enabled = false;
        
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            // A mask holding only the none layer means another handler has already taken the lock,
            // so this tap does nothing. Every handler below repeats this check and then sets the
            // mask itself, so only the first tap starts a page switch.
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            // Besides blocking input, Home also limits the camera's culling to the none layer, so
            // this camera stops drawing the menu's layers while the home page loads.
            NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからHomeボタンの操作	ができますか？ Local Pretaskの設定	
        PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask( true ) );
    }
    
    /// <summary>
    /// 「Story」ボタンが押されたの時
    /// </summary>
    public void OnStoryButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            // Same single-click lock as Home, but here only the event mask changes and rendering
            // is left alone.
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからStoryボタンの操作をすることができます	Local Pretaskの設定	MenuStoryPagePretask
        PageSwitchManager.Instance.SwitchPage("menu_story_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask() );
    }
    
    /// <summary>
    /// 「Info」ボタンが押されたの時
    /// </summary>
    public void OnInfoButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }

        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // The web view opens only when both NetUICon and the camera exist; with either one
        // missing, nothing is opened.
        if (NetUICon != null && NGUICamera!=null)
        {
            // Passing true to SetNetUIActive shows the web view object and returns it; its
            // controller then gets a visible frame.
            GameObject MenuInfoPage = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController webUI = MenuInfoPage.GetComponent<WebviewUIController>();
            webUI.SetFrameActive(true);
            
            // click操作が防止ね状態に変更
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            
            // While the overlay is up, the footer camera receives no events and the footer menu
            // moves to the default layer; CloseCallback undoes both.
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            
            // Runs when the web view closes. EnableCamera restores this page's click mask after
            // half a second, while the footer is restored at once.
            webUI.CloseCallback = () =>
            {
                StartCoroutine(EnableCamera());
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            };
            
            // The title and URL come from WebviewConfig; Help repeats these steps with its own
            // pair.
            webUI.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
            WebviewLoader loader = webUI.GetComponent<WebviewLoader>();
            // The margins are set on this controller's loader, but the URL is then loaded through
            // a static WebviewLoader call.
            loader.SetMargins( 
                12,
                68,
                18,
                20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
        }
    }
    
    /// <summary>
    /// webviewから指定されたページへ移動
    /// </summary>
    public void RedirectPage(JSONObject data) {
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // The JSON from the web view must carry a "page" string. The same name is both the target
        // page and the key PretaskUtility uses to pick its pretask.
        string page = data.GetString( "page" );
        
        // Passing false hides the web view and its frame before the switch, reversing what Info
        // and Help opened.
        GameObject MenuInfoPage = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
        WebviewUIController webUI = MenuInfoPage.GetComponent<WebviewUIController>();
        webUI.SetFrameActive(false);
        
        // click操作を可能な状態に変更
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        
        // The mask was reset to the default layer just above. So unlike the button handlers, this
        // switch leaves the camera accepting clicks.
        PageSwitchManager.Instance.SwitchPage(page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, PretaskUtility.getPagePretask( page ) );
        
        return;
    }
    
    /// <summary>
    /// Player Button Clicked
    /// </summary>
    public void OnPlayerButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからPlayerボタンの操作	ができますか？ Local Pretaskの設定
        PageSwitchManager.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuPlayerinfoPagePretask( false, 0 ) );
    }
    
    /// <summary>
    /// webview接続
    /// </summary>
    public void OnHelpButtonClicked()
    {
        // Unlike Info, Help checks NetUICon and the camera before taking the lock, so with either
        // one missing the tap changes nothing. The inner camera null checks then always pass.
        if(NetUICon != null && NGUICamera!=null)
        {
            // click操作防止(できてない時)
            if( NGUICamera != null &&
               NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
                return;
            }
            
            // click操作が防止ね状態に変更
            if( NGUICamera!=null ){
                NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            }
            
            GameObject MenuInfoPage = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController webUI = MenuInfoPage.GetComponent<WebviewUIController>();
            webUI.SetFrameActive(true);
            // Help adds a return button to the web view; Info does not.
            webUI.SetReturnButton();
            
            // click操作が防止ね状態に変更
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            
            webUI.CloseCallback = () =>
            {
                StartCoroutine(EnableCamera());
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            };
            
            webUI.LabelTitle.text = WebviewConfig.MENU_HELP_TEXT;
            WebviewLoader loader = webUI.GetComponent<WebviewLoader>();
            loader.SetMargins( 
                12,
                68,
                18,
                20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);
        }
    }
    
    
    /// <summary>
    /// 「Unit」ボタンが押されたの時
    /// </summary>
    public void OnUnitButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }

        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからUnitボタンの操作をすることができます	Local Pretaskの設定	MenuUnitlistPagePretask
        PageSwitchManager.Instance.SwitchPage("menu_unitlist_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuUnitlistPagePretask( true ) );
    }
    
    /// <summary>
    /// 「Link」ボタンが押されたの時
    /// </summary>
    public void OnLinkButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        PageSwitchManager.Instance.SwitchPage("menu_link_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuLinkPagePretask() );
    }
    
    /// <summary>
    /// 「MigrationButton」ボタンが押されたの時
    /// </summary>
    public void OnMigrationButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }

        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }


        // 今のpageからMagrationボタンで押収ことができます Local Pretaskの設定	MenuMigrationPublicationPretask
        PageSwitchManager.Instance.SwitchPage("menu_migration_publication_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuMigrationPublicationPretask());
        // status init
        MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = false;
    }

    /// <summary>
    /// 「設定」ボタンが押されたの時
    /// </summary>
    public void OnSettingButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        
        // 今のPageから設定ボタンの操作をすることができます	 Local Pretaskの設定	MenuSettingPagePretask
        PageSwitchManager.Instance.SwitchPage("menu_setting_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSettingPagePretask() );
    }
    
    /// <summary>
    /// DLボタンが押されたの時
    /// </summary>
    public void OnDLButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからDLボタンの操作をすることができます
        PageSwitchManager.Instance.SwitchPage("menu_DL_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
    }
    
    /// <summary>
    /// 利用規約ボタンが押されたの時
    /// </summary>
    public void OnAgreementButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageから利用条件	ボタンの からボタンの操作をすることができます	Local Pretaskの設定	MenuAgreementPagePretask
        PageSwitchManager.Instance.SwitchPage("menu_agreement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuAgreementPagePretask() );
    }
    
    /// <summary>
    /// 「Materia」ボタンが押されたの時
    /// </summary>
    public void OnMateriaButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // 今のPageからMateriaボタンの操作をすることができます	Local Pretaskの設定	ItemListPagePretask
        PageSwitchManager.Instance.SwitchPage("item_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ItemListPagePretask( 0,0 ) );
    }

	public void OnPresentButtonClicked()
	{
		// click操作防止(できてない時)
		if( NGUICamera != null &&
			NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
			return;
		}

		// click操作が防止ね状態に変更
		if( NGUICamera!=null ){
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		// The page is chosen by IsInviteEnabled at tap time, the same test OnEnable used to set
		// the button's sprite and label.
		if (IsInviteEnabled ()) {
			PageSwitchManager.Instance.SwitchPage ("menu_invitation_page", PageSwitchManager.Effect.Loading, 
				PageSwitchManager.LoadType.Clean, new MenuInvitationPagePretask ());
		} else {
			PageSwitchManager.Instance.SwitchPage ("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask ());
		}
	}

    public void OnSerialCodeButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }

        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        PageSwitchManager.Instance.SwitchPage("menu_serial_code_page", PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, new MenuSerialCodePagePretask());        
    }

    /// <summary>
    /// Pentagram Button
    /// </summary>
    public void OnPentagramButtonClicked(){
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }

        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        // These static page settings are written before SwitchPage is called, so they are already
        // set when the pentagram page starts loading.
        PentagramPageController.PageSettings = 1;
        PentagramPageController.pentagramBGMToPlay = 0;
        
        PageSwitchManager.Instance.SwitchPage( "pentagram_page", 
                                              PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, 
                                              new PentagramPagePretask() );

    }
    
    /// <summary>
    /// クレジット Button
    /// </summary>
    public void OnCreditButtonClicked(){
        // click操作防止(できてない時)
        if( NGUICamera != null &&
           NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // Page移動
        PageSwitchManager.Instance.SwitchPage( "menu_credit_page",
                                              PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, 
                                              new MenuCreditPagePretask());
    }

    /// <summary>
    /// Evolution Materials Button
    /// </summary>
    public void OnEvolutionMaterialsButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        PageSwitchManager.Instance.SwitchPage( "evolution_material_page", 
                                              PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, 
                                              new EvolutionMaterialPagePretask());
    }

    /// <summary>
    /// Opens the same item_list_page with the same ItemListPagePretask(0,0) as the Materia button,
    /// but with no tutorial gate in Awake.
    /// </summary>
    public void OnBoostItemButtonClicked()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // Page移動
        PageSwitchManager.Instance.SwitchPage("item_list_page", 
                                              PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, 
                                              new ItemListPagePretask(0,0));        
    }

    public void OnMissionButtonClicked()
    {
        // Same first-tap lock as the other handlers.
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        
        // Page移動
        PageSwitchManager.Instance.SwitchPage("mission_top_page", 
                                              PageSwitchManager.Effect.Loading, 
                                              PageSwitchManager.LoadType.Clean, 
                                              new MissionTopPagePretask());
    }
    /// <summary>
    /// Enables the camera.
    /// </summary>
    private IEnumerator EnableCamera()
    {
        // Clicks on this page stay blocked for half a second after the web view closes; then the
        // mask goes back to the default layer.
        yield return new WaitForSeconds(0.5f);
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }

    /// <summary>
    /// Called from OnEnable and OnPresentButtonClicked. Besides the version test described below,
    /// the model's inviteEnabled flag must also be true.
    /// </summary>
    public bool IsInviteEnabled()
    {
		var model = Singleton<DataBase>.Instance.GetModel<MenuDataModel>();
		// A null model returns false. Otherwise the Android validVersion must compare at or after
		// "1.7.2". For example, "1.8.0" gives a negative CompareVersion and enables the invite, while
		// "1.7.1" gives a positive result and disables it.
		if (model != null && model.inviteEnabled && CompareVersion("1.7.2", model.inviteConfig.validVersion.android) <= 0) {
			return true;
		}
		return false;
    }

    /// <summary>
    /// Compares dotted version strings part by part as integers and returns int.CompareTo of the
    /// first part that differs, so a negative result means a is lower than b.
    /// </summary>
    internal static int CompareVersion(string a, string b)
    {
        // A null b counts as lower than any a, so IsInviteEnabled treats a missing Android version
        // as disabled.
        if (b == null) return 1;
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        // The loop runs over the longer array, and a missing part counts as 0, so "1.7" and
        // "1.7.0" compare equal.
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            int x = 0, y = 0;
            // TryParse leaves 0 when it fails, so a part such as "2b" counts as 0: "1.7.2" against
            // "1.7.2b" compares 2 with 0 and returns 1.
            if (i < pa.Length) int.TryParse(pa[i], out x);
            if (i < pb.Length) int.TryParse(pb[i], out y);
            // The comparison is numeric, not textual: "1.7.2" against "1.10.0" stops at 7 versus
            // 10 and returns -1.
            if (x != y) return x.CompareTo(y);
        }
        // Reached only when every part is equal.
        return 0;
    }
}
