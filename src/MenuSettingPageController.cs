/*
 * Runs the settings page: Google Play sign-in buttons, three volume sliders and two
 * push-notification toggles. Update reads GameManager's authentication state every frame and shows
 * either the login or the logout button, along with the records button. Slider and toggle
 * callbacks apply each value at once and save it to PlayerPrefs. ReadSettings loads the saved
 * values, with defaults, every time the page is enabled. Test sounds are throttled and skipped for
 * the first two slider callbacks.
 */
using UnityEngine;
public class MenuSettingPageController : UIControllerBase
{ 
	#region UnityMonoFunctions
	/// <summary>
	/// The logout button is registered to the login handler because SignInOut picks sign-in or
	/// sign-out from the current state.
	/// </summary>
	void Awake(){
		//Init Google Play Services.
		GameManager.Instance.Init();

		//Button Register
		if (GoogleLoginButton != null || GoogleLogoutButton != null){
			RegistUIButton(GoogleLoginButton, "OnGoogleLoginButtonClicked");
		}
		if (GoogleLogoutButton != null){
			RegistUIButton(GoogleLogoutButton, "OnGoogleLoginButtonClicked");
		}
		if (GoogleRecordButton != null) {
			RegistUIButton(GoogleRecordButton, "OnGoogleRecordButtonClicked");
		}

		infoLabel.gameObject.SetActive (false);
		togglePanel.transform.localPosition = new Vector3(0, -15, 0);
		pushPanel.SetActive(false);
		GoogleRecordButton.SetActive(false);
		soundPanel.transform.localPosition = new Vector3(-65, -20, 0);
		headerLabel.text = "ゲームの音量を細かく設定できます";
		GoogleRecordButton.SetActive(false);
		GoogleLoginButton.SetActive(false);
		// This clip is the sample played by the voice slider. If it fails to load, PlayTestVoice
		// does nothing.
		testVoice = AssetbundleListModel.getAssetBundle<AudioClip>("se", "se_50001_hero_Main", "50001_ultraskill");
	}
	
	/// <summary>
	/// Overrides button visibility every frame, so the SetActive calls in Awake only hold until the
	/// first Update.
	/// </summary>
	void Update(){
		authenticated = GameManager.Instance.Authenticated;
		if(authenticated){
			GoogleLoginButton.SetActive(false);
			GoogleLogoutButton.SetActive(true);
			GoogleRecordButton.SetActive(true);
		} else {
			GoogleLoginButton.SetActive(true);
			GoogleLogoutButton.SetActive(false);
			GoogleRecordButton.SetActive(false);
		}
	}

	protected void OnEnable()
	{
		SetAtlasTexture();
		ReadSettings();
	}
	#endregion
	#region UIEvent_Action
	public void OnGoogleLoginButtonClicked(){
		bool authenticating = GameManager.Instance.Authenticating;
		// Ignores clicks while an authentication is running, so a second SignIn or SignOut is not
		// started.
		if(authenticating){
			return;
		}
		SignInOut();
	}

	public void OnGoogleRecordButtonClicked() {
		GameManager.Instance.ShowAchievementsUI();
	}

	#endregion
	#region Sounds
	/// <summary>
	/// A missing key falls back to 0.7, 0.8 and 1.0 for the volumes. A push int above 0 counts as
	/// on. Each On/Off toggle pair is set to opposite values, and startsActive is set to match.
	/// </summary>
	public void ReadSettings(){
		//bgmvalue
		BgmSlider.value = PlayerPrefs.GetFloat("bgm_value", 0.7f);
		//sevalue
		SeSlider.value = PlayerPrefs.GetFloat("se_value", 0.8f);
		//voicevalue
		VoiceSlider.value = PlayerPrefs.GetFloat("voice_value", 1f);
		//pushvalue
	    PushPushOn = (PlayerPrefs.GetInt("push_push_value", 1) > 0 ? true : false);
		PushToggleOn.value = PushPushOn;
		PushToggleOff.value = !PushPushOn;
		PushToggleOn.startsActive = PushPushOn;
		PushToggleOff.startsActive = !PushPushOn;
		//notifpushvalue
		NotifPushOn = (PlayerPrefs.GetInt("notif_push_value", 1) > 0 ? true : false);
		PushNotifToggleOn.value = NotifPushOn;
		PushNotifToggleOff.value = !NotifPushOn;
		PushNotifToggleOn.startsActive = NotifPushOn;
		PushNotifToggleOff.startsActive = !NotifPushOn;
	}



	
	public void SaveBgmVolumeSetting()
	{
		// Read, change, write back: only the BGM channel changes, and the other channels keep
		// their values.
		SoundVolume volume = Singleton<SoundManager>.Instance.VOLUME;
		volume.BGM = BgmSlider.value;
		Singleton<SoundManager>.Instance.VOLUME = volume;
		
		PlayerPrefs.SetFloat("bgm_value", BgmSlider.value);
		PlayerPrefs.Save();
	}
	
	private float SELogTime;
	private int seTestInit = 0;
	bool canPlaySE = true;

	/// <summary>
	/// Plays at most once per 0.5 s. For example, calls at t=1.0, 1.3 and 1.6 play at 1.0 and at
	/// 1.6 only.
	/// </summary>
	private void PlayTestSE()
	{
		if (!canPlaySE)
		{
			if (Time.time - SELogTime >= 0.5f)
			{
				canPlaySE = true;
			}
		}

		if (canPlaySE)
		{
			canPlaySE = false;
			Singleton<SoundManager>.Instance.PlaySE("start01");
			SELogTime = Time.time;
		}
	}
	
	public void SaveSeVolumeSetting()
	{
		SoundVolume volume = Singleton<SoundManager>.Instance.VOLUME;
		volume.SE = SeSlider.value;
		Singleton<SoundManager>.Instance.VOLUME = volume;

		// The first two calls after the component is created change the volume silently.
		// seTestInit is never reset.
		if (seTestInit >= 2)
		{
			PlayTestSE();
		}
		else
		{
			seTestInit++;
		}


		Debug.Log ("SaveSeVolumeSetting");
		PlayerPrefs.SetFloat("se_value", SeSlider.value);
		PlayerPrefs.Save();
	}


	private AudioClip testVoice;
	private float VoiceLogTime;
	bool canPlayVoice = true;
	private int voiceTestInit;

	private void PlayTestVoice()
	{
		if(testVoice == null)
		{
			return;
		}

		if (!canPlayVoice)
		{
			// Uses a 2-second window, longer than the 0.5 s used for sound effects.
			if (Time.time - VoiceLogTime >= 2)
			{
				canPlayVoice = true;
			}
		}

		if (canPlayVoice)
		{
			canPlayVoice = false;
			Singleton<SoundManager>.Instance.PlaySE(testVoice, Singleton<SoundManager>.Instance.VOLUME.VOICE, true, false);
			VoiceLogTime = Time.time;
		}
	}
	
	public void SaveVoiceVolumeSetting()
	{
		SoundVolume volume = Singleton<SoundManager>.Instance.VOLUME;
		volume.VOICE = VoiceSlider.value;
		Singleton<SoundManager>.Instance.VOLUME = volume;

		if (voiceTestInit >= 2)
		{
			PlayTestVoice();
		}
		else
		{
			voiceTestInit++;
		}


		PlayerPrefs.SetFloat("voice_value", VoiceSlider.value);
		PlayerPrefs.Save();
	}
	#endregion
	#region Push
	public void SavePushSetting(){
		PlayerPrefs.SetInt("push_push_value", ((PushToggleOn.value) ? 1 : 0));
		PlayerPrefs.SetInt("notif_push_value", ((PushNotifToggleOn.value) ? 1 : 0));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Turning this off removes the pending local notification with the id "cross_hp_max". Turning
	/// it on only logs.
	/// </summary>
	public void HealingCompletePushSettingOn(){
		if (PushToggleOn.value){
			Debug.Log ("Healing Push OK");
		} else {
			Debug.Log ("Healing Push Off");
			string notifierID = "cross_hp_max";
			NativePlugin.NativeInterfacePlugin.RemoveLocalNotification(notifierID);
		}
		PlayerPrefs.SetInt("push_push_value", ((PushToggleOn.value) ? 1 : 0));
		PlayerPrefs.Save();
	}

	public void NotifPushSettingOn(){
		if (PushNotifToggleOn.value){
			Debug.Log ("Notif Push OK");
		} else {
			Debug.Log ("Notif Push Off");
		}
		// The native remote-notification setting is updated before the value is saved.
		NativePlugin.NativeInterfacePlugin.SetRemoteNotificationSetting (PushNotifToggleOn.value);
		PlayerPrefs.SetInt("notif_push_value", ((!PushNotifToggleOn.value) ? 0 : 1));
		PlayerPrefs.Save();
	}
	#endregion
	#region GooglePlayServices_Action
	public void SignInOut(){
		//This Funtion can Start SignIN/SignOut with inverted current authenticated status
		authenticated = GameManager.Instance.Authenticated;
		if(!authenticated){
			GameManager.Instance.SignIn();
		} else {
			GameManager.Instance.SignOut();
		} 

	}
	#endregion
	#region Fields
	public GameObject soundPanel;
	public GameObject pushPanel;
	public GameObject togglePanel;
	public UILabel headerLabel;
	public GameObject GoogleLoginButton;
	public GameObject GoogleLogoutButton;
	public GameObject GoogleRecordButton;

	public UISlider BgmSlider;
	public UISlider SeSlider;
	public UISlider VoiceSlider;

	/// <summary>
	/// These are static, so the last values read persist across page instances.
	/// </summary>
	public static bool PushPushOn;
	public static bool NotifPushOn;
	public UIToggle PushToggleOn;
	public UIToggle PushToggleOff;
	public UIToggle PushNotifToggleOn;
	public UIToggle PushNotifToggleOff;

	public UILabel infoLabel;
	bool authenticated;
	#endregion 
}
