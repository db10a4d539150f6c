/*
 * Keeps both button colliders disabled until onOpen finishes: Awake turns them off, then onOpen
 * starts crash reporting and sends tracking calls keyed by the user's uid, and requests the main
 * theme. It enables the buttons only if PageSwitchManager does not report a banned user.
 */
using UnityEngine;

public class LoginPage : PageRoot {

	public BoxCollider ContinueButton;
	public BoxCollider LoginButton;

	void Awake () {
		ContinueButton.enabled = false;
		LoginButton.enabled = false;
	}
	
	protected override void onOpen(params object[] parameters) {
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		Aries.CrashReport.HockeyApp hockey = Aries.CrashReport.HockeyApp.Instance(Config.appID, userData.uid.ToString());
		hockey.StartCrashManager();

		FoxPlugin.sendConversion(
        "default", 
        userData.uid.ToString()
    );
    FoxPlugin.sendStartSession();
		
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "maintheme_full");
		if( clip != null ){
			SoundManager.Instance.PlayBGM(clip, true);
		}
		
		ContinueButton.enabled = false;
		LoginButton.enabled = false;
		// For a banned user the buttons stay disabled and the ban error is shown instead.
		if(PageSwitchManager.Instance.IsBanUser()) {
			ContinueButton.enabled = false;
			LoginButton.enabled = false;
			PageSwitchManager.Instance.ShowBanUserError();
		} else {
			ContinueButton.enabled = true;
			LoginButton.enabled = true;
		}
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
