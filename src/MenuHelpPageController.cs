/*
 * Drives a help menu page. Awake wires the home, menu, eight numbered and background buttons to
 * handlers by method name, and the home and menu handlers switch pages through PageSwitchManager.
 * The remaining handlers show or hide one shared popup window and narrow or restore which layer
 * the NGUI camera sends input to, so opening and closing the popup go together as a pair.
 */
using UnityEngine;

public class MenuHelpPageController : UIControllerBase
{
	// Inspectorから設定するフィールド
	public GameObject HomeButton;
	public GameObject MenuButton;
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;
	public GameObject Button4;
	public GameObject Button5;
	public GameObject Button6;
	public GameObject Button7;
	public GameObject Button8;
	public GameObject NGUICamera;
	public GameObject PopupWindow;
	public GameObject BgButton;
	
	private void Awake()
	{
		// When the tutorial does not yet allow the home page, the button is unregistered and its
		// child sprite is tinted gray, so it stays visible but does nothing.
		if (HomeButton != null) {
			if (TutorialManager.CanOpenHome() == false) {
				UnregistUIButton(HomeButton);
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			} else {
				RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
		}
		if (MenuButton != null) {
			RegistUIButton(MenuButton, "OnMenuButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		// All eight numbered buttons call the same handler, so each one opens the one shared
		// PopupWindow; any button left unassigned in the Inspector is skipped.
		if (Button1 != null) {
			RegistUIButton(Button1, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button2 != null) {
			RegistUIButton(Button2, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button3 != null) {
			RegistUIButton(Button3, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button4 != null) {
			RegistUIButton(Button4, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button5 != null) {
			RegistUIButton(Button5, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button6 != null) {
			RegistUIButton(Button6, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button7 != null) {
			RegistUIButton(Button7, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (Button8 != null) {
			RegistUIButton(Button8, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		if (BgButton != null) {
			RegistUIButton(BgButton, "OnBgButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}
	
	public void OnHomeButtonClicked()
	{
		// Home uses the Loading effect and a HomePagePretask built with true, while the menu page
		// below uses a Fade effect.
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true), null);
	}
	
	public void OnMenuButtonClicked()
	{
		// menu pageを開く
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, new MenuPagePretask(), null);
	}
	
	
	
	//================
	// popup window を開く
	public void OnPopupButtonClicked()
	{
		// ポップアップウィンドウ
		if (PopupWindow != null) {
			PopupWindow.SetActive(true);
		}
		
		// 入力有効範囲変更
		if (NGUICamera != null) {
			// Limiting the mask to the single 2dPOPUP layer bit keeps taps from reaching the page
			// behind the popup; if that layer were index 9, the mask would be 1 << 9 = 512.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
	}
	
	//================
	// popup window を閉じる
	public void OnBgButtonClicked()
	{
		// ポップアップウィンドウ
		if (PopupWindow != null) {
			PopupWindow.SetActive(false);
		}
		
		// 入力有効範囲変更
		if (NGUICamera != null) {
			// Putting the mask back to the Default layer bit undoes the popup's restriction, so
			// the page's buttons respond again.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
	}
	
	
}
