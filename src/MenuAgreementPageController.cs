/*
 * Opens five document pages, one per button, in a shared webview, and offers a Return button back
 * to the login page. Awake wires each assigned button to its handler, Start looks up a
 * NetUIController if none was assigned, and OnEnable shows or hides Return from the static
 * PageSettings and then resets that flag. The NGUI camera's event mask doubles as an input lock.
 * Handlers set it to the LAYER_NONE bit while a page switch or webview is under way, and return
 * early when they find that value. EnableCamera lifts the lock half a second after a webview
 * closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニュー利用規約ページコントローラ
/// </summary>
public class MenuAgreementPageController
	: UIControllerBase
{
	/// <summary>ページ設定（初期値・通常）</summary>
	public const int DEFAULT_SETTINGS = 0;
	/// <summary>ページ設定（ログインページから）</summary>
	public const int FROM_LOGIN_PAGE_SETTINGS = 1;

	/// <summary>戻る</summary>
	public GameObject ReturnButton;

	/// <summary>ボタン1</summary>
	public GameObject Button1;

	/// <summary>ボタン2</summary>
	public GameObject Button2;

	/// <summary>ボタン3</summary>
	public GameObject Button3;

	/// <summary>ボタン4</summary>
	public GameObject Button4;

	/// <summary>ボタン5</summary>
	public GameObject Button5;

	/// <summary>
	/// Its eventReceiverMask is this page's input lock and popup filter; when it is null the
	/// webview buttons do nothing and no lock is ever set.
	/// </summary>
	public UICamera NGUICamera;
	/// <summary>
	/// Shown by OnPopupButtonClicked and hidden by OnBgButtonClicked; when null, the show or hide
	/// is skipped but the camera mask still changes.
	/// </summary>
	public GameObject PopupWindow;
	public GameObject BgButton;

	/// <summary>
	/// Source of the shared webview UI; Start fills it in when it is left unassigned in the editor.
	/// </summary>
	public NetUIController NetUICon;

	/// <summary>
	/// A one-shot request read by the next OnEnable: set it to FROM_LOGIN_PAGE_SETTINGS before
	/// showing the page to make Return visible. Being static, it is shared by every instance.
	/// </summary>
	public static int PageSettings;

	/// <summary>ページ左上のヒストリー</summary>
	bool historyTop = false;

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// 各ボタンイベントをセット
		if (null != ReturnButton)
		{
			// Each handler is named by a string, so renaming one of the public methods below is
			// not caught at compile time; unassigned buttons are skipped.
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		
		if (null != Button1)
		{
			RegistUIButton(Button1, "OnServiceRuleButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != Button2)
		{
			RegistUIButton(Button2, "OnCommercialRuleButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != Button3)
		{
			RegistUIButton(Button3, "OnFundSettlementButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != Button4)
		{
			RegistUIButton(Button4, "OnPrivacyPolicyButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != Button5)
		{
			RegistUIButton(Button5, "OnConfirmStockStoneButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (null != BgButton)
		{
			RegistUIButton(BgButton, "OnBgButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (PageRoot.PeekHistory() == "login_page")
		{
			historyTop = true;
		}
	}

	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{
		if (null == NetUICon)
		{
			// FindObjectOfType gives null when no active NetUIController exists; the webview
			// handlers then do nothing because they check NetUICon first.
			NetUICon = GameObject.FindObjectOfType<NetUIController>();
		}
	}

	/// <summary>
	/// 戻るボタンタップ
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// カメラをマスクする
		if (NGUICamera != null)
		{
			// The lock is set before SwitchPage, so any further taps while the login page loads
			// hit the early return above, and the lock stays in place as the page switches away.
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		// ログインページへ戻る
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"login_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new LoginPagePretask(true),
			null
		);

	} // OnReturnButtonClicked();
	
	/// <summary>
	/// ポップアップを開く
	/// </summary>
	public void OnPopupButtonClicked()
	{
		if (null != PopupWindow)
		{
			PopupWindow.SetActive(true);
		}

		if (NGUICamera != null)
		{
			// Restricting events to the 2D popup layer stops the page behind the popup from
			// reacting until OnBgButtonClicked restores LAYER_DEFAULT.
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
		}

	} // OnPopupButtonClicked()

	/// <summary>
	/// PageController method.
	/// </summary>
	void OnEnable()
	{
		this.SetAtlasTexture();

		// Only the two known settings change the Return button; any other value leaves it as it
		// was at the last showing. ReturnButton is used here without a null check, so it must be
		// assigned.
		switch (PageSettings) {
		
		case FROM_LOGIN_PAGE_SETTINGS :
			ReturnButton.SetActive (true);
			break;
		
		case DEFAULT_SETTINGS :
			ReturnButton.SetActive (false);
			break;
		
		default :
			break;
		}

		// This reset makes the request one-shot: if the page is shown again and no caller sets
		// PageSettings first, Return is hidden.
		PageSettings = DEFAULT_SETTINGS;
	}

	#region ページボタンタップ
	//--------------------------------------------------
	// サービス利用規約
	//--------------------------------------------------
	/// <summary>
	/// サービス利用規約
	/// </summary>
	public void OnServiceRuleButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// Both the webview source and the camera are required; if either is missing, the tap does
		// nothing and no lock is set.
		if (null != NetUICon && null != NGUICamera)
		{
			// Activates the shared webview object; its WebviewUIController component is used
			// without a null check, so that object must carry one.
			GameObject netui_obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController con = netui_obj.GetComponent<WebviewUIController>();

			con.SetFrameActive(true);

			// カメラをマスクする
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			// The footer camera is locked too and the footer menu moved to the default layer, so
			// the footer cannot be tapped while the webview is up.
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			// Assigned with =, so each opening replaces the callback left by the one before. On
			// close, the footer mask and layer come back at once, but this page's camera only
			// after EnableCamera's half-second wait.
			con.CloseCallback = delegate
			{	
				StartCoroutine (EnableCamera ());
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};

			con.LabelTitle.text = WebviewConfig.MENU_SERVICE_RULE_TEXT;

			var loader = con.GetComponent<WebviewLoader>();
			// All five document handlers pass these same four margins, so a layout change has to
			// be made in each one.
			loader.SetMargins(12, 68, 18, 20);

			// 読込み開始
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_SERVICE_RULE);
		}
	}

	//--------------------------------------------------
	// 特定商取引法について
	//--------------------------------------------------
	/// <summary>
	/// 特定商取引法について
	/// </summary>
	public void OnCommercialRuleButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// Same open sequence as OnServiceRuleButtonClicked; only the title text and URL differ.
		if (null != NetUICon && null != NGUICamera)
		{
			GameObject netui_obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController con = netui_obj.GetComponent<WebviewUIController>();
			
			con.SetFrameActive(true);
			
			// カメラをマスクする
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			con.CloseCallback = delegate
			{	
				StartCoroutine (EnableCamera ());
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};
			
			con.LabelTitle.text = WebviewConfig.MENU_COMMERCIAL_RULE_TEXT;
			
			var loader = con.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			
			// 読込み開始
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_COMMERCIAL_RULE);
		}
	}

	//--------------------------------------------------
	// 資金決済法に基づく表示
	//--------------------------------------------------
	/// <summary>
	/// 資金決済法に基づく表示
	/// </summary>
	public void OnFundSettlementButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// Same lock, footer and callback steps as the other document handlers, with this page's
		// own title and URL.
		if (null != NetUICon && null != NGUICamera)
		{
			GameObject netui_obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController con = netui_obj.GetComponent<WebviewUIController>();
			
			con.SetFrameActive(true);
			
			// カメラをマスクする
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			con.CloseCallback = delegate
			{	
				StartCoroutine (EnableCamera ());
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};
	    	
			con.LabelTitle.text = WebviewConfig.MENU_FUND_SETTLEMENT_TEXT;
			
			var loader = con.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			
			// 読込み開始
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_FUND_SETTLEMENT);
		}
	}

	//--------------------------------------------------
	// プライバシーポリシー
	//--------------------------------------------------
	/// <summary>
	/// プライバシーポリシー
	/// </summary>
	public void OnPrivacyPolicyButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// Same sequence again; a change to how the webview is opened or closed has to be repeated
		// in all five handlers.
		if (null != NetUICon && null != NGUICamera)
		{
			GameObject netui_obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController con = netui_obj.GetComponent<WebviewUIController>();
			
			con.SetFrameActive(true);
			
			// カメラをマスクする
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			con.CloseCallback = delegate
			{	
				StartCoroutine (EnableCamera ());
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};
			
			con.LabelTitle.text = WebviewConfig.MENU_PRIVACY_POLICY_TEXT;
			
			var loader = con.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			
			// 読込み開始
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_PRIVACY_POLICY);
		}
	}

	//--------------------------------------------------
	// ストーン取引確認
	//--------------------------------------------------
	/// <summary>
	/// ストーン取引確認
	/// </summary>
	public void OnConfirmStockStoneButtonClicked()
	{
		// カメラがマスクされてるので、連続で押させない
		if (NGUICamera != null && ((int)NGUICamera.eventReceiverMask == (1 << Config.LAYER_NONE)))
		{
			return;
		}

		// Same sequence as the other four document handlers; only WebviewConfig's title and URL
		// constants differ.
		if (null != NetUICon && null != NGUICamera)
		{
			GameObject netui_obj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController con = netui_obj.GetComponent<WebviewUIController>();
			
			con.SetFrameActive(true);
			
			// カメラをマスクする
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			con.CloseCallback = delegate
			{	
				StartCoroutine (EnableCamera ());
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			};

			con.LabelTitle.text = WebviewConfig.MENU_CONFIRM_STONE_TEXT;
			
			var loader = con.GetComponent<WebviewLoader>();
			loader.SetMargins(12, 68, 18, 20);
			
			// 読込み開始
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_CONFIRM_STONE);
		}
	}

	//--------------------------------------------------
	// 背景ボタン
	//--------------------------------------------------
	/// <summary>
	/// 背景ボタンタップ
	/// </summary>
	public void OnBgButtonClicked()
	{
		if (null != PopupWindow)
		{
			PopupWindow.SetActive(false);
		}
		
		if (NGUICamera != null)
		{
			// Returning events to the default layer undoes the popup-only mask set by
			// OnPopupButtonClicked.
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
	}
	#endregion

	/// <summary>
	/// Enable Camera
	/// </summary>
	private IEnumerator EnableCamera()
	{
		// For these 0.5 seconds the mask still holds only the LAYER_NONE bit, so page taps are
		// ignored. WaitForSeconds follows Time.timeScale, and the coroutine stops if this object
		// is deactivated.
		yield return new WaitForSeconds(0.5f);
			
		if (null != NGUICamera)
		{
			// Restores the default layer, not whatever mask was in place before the webview
			// opened.
			NGUICamera.eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
	}

	
}
