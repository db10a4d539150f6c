/*
 * Shows a link page: one button, wired in Awake, opens a fixed web address through
 * Application.OpenURL, and the atlas texture is re-applied on every enable.
 */
using UnityEngine;

public class MenuLinkPageController : UIControllerBase
{
	// Inspectorから設定するフィールド
	public GameObject OfficialSiteButton;
	
	private void Awake()
	{
		if (OfficialSiteButton != null) {
			RegistUIButton(OfficialSiteButton, "OnOfficialSiteButtonButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}
	
	private void OnEnable()
	{
		// アトラスの貼り付け
		SetAtlasTexture();
	}
	
	public void OnOfficialSiteButtonButtonClicked()
	{
		// Webページを開く
		Application.OpenURL("http://official-game.example/");
	}
	
}
