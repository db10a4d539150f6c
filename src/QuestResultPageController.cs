/*
 * Runs the screen shown after a battle. On Awake it either shows a server error popup whose back
 * button routes by battle type, or it hands every step controller the GoNext delegate and walks
 * them in array order through the shared index. Taps anywhere on the page are forwarded to the
 * current step's OnClick, with a shared lock held for WaitTime seconds. Step 7 shows stored
 * captures one per call and lets the user post each to Facebook or Twitter; those coroutines poll
 * flags that SDK, native plugin and server callbacks set. After the last step, EndStep opens input
 * again and either asks for serif data, finishes a tutorial battle or returns from the battle
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public class QuestResultPageController : UIControllerBase {
	/// <summary>
	/// When true, both share buttons only show a popup message and never start an upload.
	/// </summary>
	public bool isBetaVersion = false;
	
	public GameObject NGUICamera;
	public GameObject TouchButton;
	
	/// <summary>
	/// Walked in array order by GoNext. Each entry receives the GoNext delegate and this page, so a
	/// step can advance the page itself.
	/// </summary>
	public QuestResultStepController[] steps;

	public GameObject ErrorPopup;
	public UILabel ErrorPopupBody;
	public GameObject ErrorBackBtn;

	public GameObject Step6;
	
	public GameObject Step7;
	public GameObject Step7_Achievement;
	public GameObject Step7_ScreenShot;
	public UILabel Step7_AchievementLabel;
	public UILabel Step7_ScreenShotLabel;

	public UILabel Step7_RewardSummonStone;
	public UILabel Step7_RewardMedal;
	public UILabel Step7_RewardMedalEnd;
	public UISprite Step7_RewardMedalEnd_Facebook;
	public UISprite Step7_RewardMedalEnd_Twitter;

	public UITexture Step7_Capture;
	public GameObject Step7_Capture_Frame;

	public GameObject Step7_Facebook;
	public GameObject Step7_Twitter;

	public GameObject Step7_CompReward;
	public UILabel Step7_CompRewardLabel1;
	public UILabel Step7_CompRewardLabel2;
	public UILabel Step7_CompRewardLabel3;

	public GameObject Step7_SNSShareWindow;
	public UILabel Step7_SNSShareLabel;
	public GameObject Step7_SNSShareOKButton;
	/// <summary>
	/// Set by OnReceiveCanBattleNormalSubmit whether or not the server reports success;
	/// RequestCanBattleNormalSubmit waits on it. Reset only when Step 7 is first initialized.
	/// </summary>
	public bool IsConfirmSNSNormalShared = false;

	public GameObject Step7_SNSWarningWindow;
	public GameObject Step7_SNSWarningYesButton;
	public GameObject Step7_SNSWarningNoButton;

	/// <summary>
	/// Null before the first step is shown, and while GoNext passes over a skipped step.
	/// </summary>
	private QuestResultStepController _currentStep = null;
	private bool _enableQuickSkip = false;

	private void Awake() {
		// The presence of an OnErrorModel decides the branch. It is deleted after its message is
		// copied, so a later load of this page takes the normal path.
		OnErrorModel onerrormodel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		if (onerrormodel != null) {
			// on error
			ErrorPopupBody.text = onerrormodel.header.errorMessage;
			ErrorPopup.SetActive(true);
			RegistUIButton(ErrorBackBtn, "OnErrorBackBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		} else {
			// Narrows the NGUI camera's event receivers to the single Config.LAYER_NONE layer; the
			// popups and EndStep widen it again.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			// Registered on the page's own object, so a tap anywhere on it goes to
			// OnTouchButtonClicked with a 0.5 second registration delay.
			RegistUIButton(gameObject, "OnTouchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			
			this.battleSelectedModel = BattleSelectedModel.Get();
			this.battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
			
			// The `as` cast yields null if the loaded page is missing or of another type, and then
			// the view change is skipped.
			BattleMainPage bt = Singleton<PageLoader>.Instance.GetPage("battle_page") as BattleMainPage;
			if(bt != null) {
				bt.ChangeBattleResultView();
			}

			// Must finish before the first GoNext, because a step shown immediately may call its
			// GoNext delegate.
			foreach (QuestResultStepController stepController in steps) {
				stepController.GoNext = GoNext;
				stepController.resultPageController = this;
			}

			// Index 0 plus one GoNext shows steps[0], or the first step whose IsSkip is false.
			index = 0;
			GoNext();

			// Runs after the first step's Show, so that step can still read the PartyModel array
			// before it is removed.
			deleteModel();
		}
	}
	
	private void OnEnable() {
		SetAtlasTexture();
	}

	/// <summary>
	/// CHASE returns to the event top page, EVENT_SINGLE and EVENT_DOUBLE to the event detail page,
	/// and every other battle type to the home page.
	/// </summary>
	private void OnErrorBackBtnClicked() {
		this.battleSelectedModel = BattleSelectedModel.Get();
		switch(this.battleSelectedModel.battleType) {
		case BattleType.CHASE:
			Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "events/event_quest_top_page",PageSwitchManager.Effect.Loading, new EventQuestTopPagePretask());
			break;
		case BattleType.EVENT_SINGLE:
		case BattleType.EVENT_DOUBLE:
			Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "events/event_quest_detail_page",PageSwitchManager.Effect.Loading, new EventQuestDetailPagePretask());
			break;
		default:
			Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
			break;
		}
	}

	/// <summary>
	/// The lock lives in the ButtonUtility singleton, so a second tap within WaitTime (1 second) is
	/// ignored. The timer ignores time scale, so a slowed or paused time scale does not extend the
	/// lock.
	/// </summary>
	private void OnTouchButtonClicked(GameObject sender) {
		if (Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult) {
			return;
		}
		Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult = true;

		if (_currentStep != null) {
			_currentStep.OnClick();
		}

		Singleton<CoroutineUtility>.Instance.WaitIgnoreTimeScaleAndExecute(WaitTime, () => {
			Singleton<ButtonUtility>.Instance.IsWorkingForBattleResult = false;
		});
	}

	/// <summary>
	/// index always names the next step to take. Example with three steps where steps[1] is
	/// skipped: the first call shows steps[0]; the next call hides it, takes steps[1] (index 2),
	/// nulls it and recurses, then shows steps[2] (index 3); the following call sees 3 &gt;= 3 and
	/// runs EndStep.
	/// </summary>
	private void GoNext() {
		if (index >= steps.Length) {
			EndStep();
			return;
		}
		if (_currentStep != null) {
			_currentStep.Hide();
		}
		_currentStep = steps[index++];
		if (_currentStep.IsSkip()) {
			_currentStep = null;
			GoNext();
		} else {
			_currentStep.Show();
		}
	}

	#region ステップ7

	/// <summary>
	/// Fetched once when Step 7 first opens. captureIndex always points one past the capture on
	/// screen.
	/// </summary>
	private List<CaptureManager.CaptureData> captureDataList;
	private int captureIndex = 0;
	private CaptureManager.CaptureData captureData = null;

	/// <summary>
	/// Compared against the SNS type constants in the reward reply handlers to choose which SNS
	/// result to check and name.
	/// </summary>
	private int requestSubmitType = 0; 
	private bool achivement_submitted = false;
	private bool achivement_submitted_end = false;

	private int index;
	private bool wait;
	private BattleSelectedModel battleSelectedModel;
	private BattleEffectModel battleEffectModel;

	/// <summary>
	/// Called once per capture. An inactive Step7 object marks the first entry and triggers
	/// initialization. Example with two captures: the first call initializes and shows [0]
	/// (captureIndex 1), the second call shows [1] (captureIndex 2), and the third call clears the
	/// captures and advances.
	/// </summary>
	public void Step_7() {
		Step6.SetActive(false);

		// Step7初期化
		if (Step7.active == false) {
			// データチェック
			captureDataList = Singleton<CaptureManager>.Instance.GetAllCaptureData();
			// With no captures, Step7 is never activated and the page moves straight to the next
			// step.
			if (captureDataList.Count == 0) {
				GoNext();
				return;
			}

			// UI初期化
			Step7.SetActive(true);
			
			// Regist UI Callback
			RegistUIButton(Step7_Facebook, "Step7_Facebook_OnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			RegistUIButton(Step7_Twitter, "Step7_Twitter_OnClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			
			// SNS投稿報酬状態に基づいてボタンのアイコンを差し替える
			Step7_RewardSnsStateIconUpdate();
			// Reset only on first entry, so Step7_Restart and later calls continue through the
			// list instead of starting over.
			captureIndex = 0;
			this.IsConfirmSNSNormalShared = false;
		}

		// データチェック
		if (captureIndex >= captureDataList.Count)
		{
			// Captures are cleared only after every one has been shown, then the page advances.
			Singleton<CaptureManager>.Instance.CleanCaptureData();
			GoNext();
			return;
		}
		
		// The post-increment leaves captureIndex one past this capture, which the auto-capture
		// count below relies on.
		captureData = captureDataList[captureIndex++];

		achivement_submitted = false;

		// UI初期化
		if (captureData.isManual) {
			// 手動スクリーンショットの場合
			Step7_ScreenShot.SetActive(true);
			Step7_ScreenShotLabel.gameObject.SetActive(true);
			// When no BattleNormalSubmitModel is stored, the server is asked first, and the
			// coroutine refreshes the medal text once the reply arrives.
			if( Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel>() == null) {
				// SNS投稿報酬データが無いので送信する
				StartCoroutine(RequestCanBattleNormalSubmit());
			}
			else {
				// SNS投稿報酬を取得済みリストより、メダル入手テキストを更新する
				Step7_RewardMedalTextUpdate();
			}
			
			Step7_Capture.gameObject.SetActive(true);
			Step7_Capture_Frame.SetActive(true);
			Step7_Facebook.SetActive(true);
			Step7_Twitter.SetActive(true);
			Step7_CompReward.SetActive(false);

			Step7_Achievement.SetActive(false);
			Step7_AchievementLabel.gameObject.SetActive(false);
			Step7_RewardSummonStone.gameObject.SetActive(false);
			Step7_RewardMedalEnd_Facebook.gameObject.SetActive(false);
			Step7_RewardMedalEnd_Twitter.gameObject.SetActive(false);
			
			// The label shows capture_time, a line break, then the fixed suffix.
			Step7_ScreenShotLabel.text = string.Format("{0}{1}に撮影",captureData.capture_time,Environment.NewLine);
			// The texture is looked up by captureData.index, which is the capture's own index in
			// CaptureManager and not its position in this list.
			Step7_Capture.mainTexture = Singleton<CaptureManager>.Instance.GetScreenshot_Manual(captureData.index);
			
		} else {
			// 自動スクリーンショットの場合
			Step7_Facebook.SetActive(false);
			Step7_Twitter.SetActive(false);
			Step7_RewardMedalEnd_Facebook.gameObject.SetActive(false);
			Step7_RewardMedalEnd_Twitter.gameObject.SetActive(false);
			Step7_RewardMedal.gameObject.SetActive(false);
			
			Step7_ScreenShot.SetActive(false);
			Step7_ScreenShotLabel.gameObject.SetActive(false);

			Step7_Achievement.SetActive(true);
			Step7_CompReward.SetActive(true);
			
			
			Step7_Capture.gameObject.SetActive(false);
			Step7_Capture_Frame.SetActive(false);

			// Auto captures are matched to compAchievementEffect by position. The Nth auto capture
			// in the list, skipping manual ones, reads entry N-1, so both lists must share the
			// same order.
			int autoIndex = 0;
			// Example: for the list [manual, auto, auto] showing the third entry, captureIndex is
			// 3 and the loop checks i = 0 and 1. Only i = 1 is auto, so autoIndex is 1 and
			// compAchievementEffect[1] is read.
			for (int i = 0; i < captureIndex - 1; i++) {
				if (!captureDataList[i].isManual) {
					autoIndex++;
				}
			}
			CompAchievementEffectModel achievement = battleEffectModel.compAchievementEffect[autoIndex];

			// Codes outside the listed cases leave an empty string, so the word is simply absent
			// from the label.
			string achievementType = string.Empty;
			switch(achievement.achievementType) {
			case 1:
				achievementType = "コンボ";
				break;
			case 2:
				achievementType = "最大ダメージ";
				break;
			case 3:
				achievementType = "ボス撃破";
				break;
			}

			string rewardType = string.Empty;
			switch(achievement.rewardType) {
			case 1:
				rewardType = "ユニット";
				break;
			case 2:
				rewardType = "アイテム";
				break;
			case 3:
				rewardType = "召喚石";
				break;
			case 4:
				rewardType = "ゴールド";
				break;
			case 5:
				rewardType = "ガチャポイント";
				break;
			case 6:
				rewardType = "メダル";
				break;
			case 7:
				rewardType = "強化ポイント";
				break;
			case 8:
				rewardType = "マテリア";
				break;
			case 9:
				rewardType = "覚醒素材";
				break;
			}

			Step7_CompRewardLabel1.text = string.Format("実績「[ffd11b]初{0}{1}[-]」を達成！", achievement.achievementTarget, achievementType);
			Step7_CompRewardLabel2.text = string.Format("プレゼントボックスに");
			// The third slot is achievement.rewardId. The run of blanks between the reward name
			// and × is literal text.
			Step7_CompRewardLabel3.text = string.Format("{0}{1}×{2}が追加されました。", rewardType, "      ", achievement.rewardId);

			//召喚石の報酬
			if (achievement.rewardType == 3) {
				foreach (Transform child in Step7_CompReward.transform) {
					child.gameObject.SetActive(true);
				}
			} else {
				foreach (Transform child in Step7_CompReward.transform) {
					child.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Step_7 shows the next capture here, because Step7 is already active and initialization is
	/// skipped.
	/// </summary>
	public void Step7_Restart() {
		Step_7();
	}

	private float GetiOSVersion() {
		return -1.0f;
	}



	/// <summary>
	/// A reward already received selects the btn_notget sprite, otherwise btn_get. With no stored
	/// submit list, both buttons get btn_get.
	/// </summary>
	private void Step7_RewardSnsStateIconUpdate()
	{
		BattleNormalSubmitModel[] submitlist = Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel[]>();
		
		bool getreward_facebook = false;
		bool getreward_twitter = false;
		if(submitlist != null) {
			getreward_facebook = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
			getreward_twitter = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_TWITTER);
		}

		Step7_RewardMedalEnd_Facebook.spriteName = (getreward_facebook ? "btn_notget" : "btn_get");
		Step7_RewardMedalEnd_Twitter.spriteName = (getreward_twitter ? "btn_notget" : "btn_get");
	}

	/// <summary>
	/// The end label replaces the medal label only when both Facebook and Twitter rewards are
	/// received; any other state, including no stored list, shows the medal label.
	/// </summary>
	private void Step7_RewardMedalTextUpdate()
	{
		BattleNormalSubmitModel[] submitlist = Singleton<DataBase>.Instance.GetModel<BattleNormalSubmitModel[]>();
		
		bool getreward_facebook = false;
		bool getreward_twitter = false;
		if(submitlist != null) {
			getreward_facebook = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
			getreward_twitter = isSNSSubmitGotReward(submitlist, BattleNormalSubmitModel.SNSTYPE_TWITTER);
		}
		
		if(getreward_facebook && getreward_twitter) {
			Step7_RewardMedal.gameObject.SetActive(false);
			Step7_RewardMedalEnd.gameObject.SetActive(true);
		}
		else {
			Step7_RewardMedalEnd.gameObject.SetActive(false);
			Step7_RewardMedal.gameObject.SetActive(true);
		}
	} 


	/// <summary>
	/// captureData stays null until Step_7 has shown a capture. A manual capture is posted with an
	/// empty message and an auto capture with its sns_message; both upload the PNG bytes through
	/// Facebook_ShareScreenshot_Auto.
	/// </summary>
	private void Step7_Facebook_OnClicked() {
		if (captureData == null)
		{
			return;
		}

		if(isBetaVersion){
			ShowSNSSharedWindow("このバージョンではSNS投稿できません。");
			return;
		}
		
		if (captureData.isManual) {
			byte[] img = Singleton<CaptureManager>.Instance.GetScreenshotBinary_Manual(captureData.index);
			
			StartCoroutine(Facebook_ShareScreenshot_Auto(img, string.Empty, (bool success) => {
				if (success) {
					Debug.Log("Facebook ShareScreenshot Success!");
				} else {
					Debug.Log("Facebook ShareScreenshot Failed.");
				}
			}));
		} else {
			byte[] img = Singleton<CaptureManager>.Instance.GetScreenshotBinary_Auto(captureData.index);
			
			StartCoroutine(Facebook_ShareScreenshot_Auto(img, captureData.sns_message, (bool success) => {
				if (success) {
					Debug.Log("Facebook ShareScreenshot Success!");
				} else {
					Debug.Log("Facebook ShareScreenshot Failed.");
				}
			}));
		}

	}
	
	/// <summary>
	/// Both capture kinds pass sns_message. They differ only in whether the manual or the auto
	/// CaptureManager getters supply the path and bytes.
	/// </summary>
	private void Step7_Twitter_OnClicked() {
		if (captureData == null)
		{
			return;
		}

		if(isBetaVersion){
			ShowSNSSharedWindow("このバージョンではSNS投稿できません。");
			return;
		}
		
		if (captureData.isManual) {
			string texture_path = Singleton<CaptureManager>.Instance.GetScreenshotPath_Manual(captureData.index);
			byte[] texture_data = Singleton<CaptureManager>.Instance.GetScreenshotBinary_Manual(captureData.index);
			
			StartCoroutine(Twitter_ShareScreenshot_Auto(texture_path, texture_data, captureData.sns_message, (bool success) => {
				if (success) {
					Debug.Log("Twitter ShareScreenshot Normal Success!");
				} else {
					Debug.Log("Twitter ShareScreenshot Normal Failed.");
				}
			}));
			
		} else {
			string texture_data_path = Singleton<CaptureManager>.Instance.GetScreenshotPath_Auto (captureData.index);
			byte[] texture_data = Singleton<CaptureManager>.Instance.GetScreenshotBinary_Auto (captureData.index);
			
			StartCoroutine (Twitter_ShareScreenshot_Auto (texture_data_path, texture_data, captureData.sns_message, (bool success) => {
				if (success) {
					Debug.Log ("Twitter ShareScreenshot Success!");
				} else {
					Debug.Log ("Twitter ShareScreenshot Failed.");
				}
			}));
		}
	}


	/// <summary>
	/// Written by the native callbacks below and polled by Twitter_ShareScreenshot_Auto. Both are
	/// reset at the start of each upload.
	/// </summary>
	private bool twitter_upload_end = false;
	private bool twitter_upload_success = false;

	private IEnumerator Twitter_ShareScreenshot_Auto(string texture_path, byte[] texture_data, string message, Action<bool> callback) {
		twitter_upload_end = false;
		twitter_upload_success = false;
		yield return null;

		// Making this page the plugin's TwitterController must come before the upload call, so the
		// result callbacks find the page that is waiting.
		NativePlugin.NativeInterfacePlugin.InitPlugin();
		// The upload's result (tweetWithImgSuccessCallback/tweetWithImgErrorCallback) comes back to this page.
		FindObjectOfType<NativePlugin.NativeInterfacePlugin>().TwitterController = gameObject;
		// The byte count is passed as a long via LongLength.
		NativePlugin.NativeInterfacePlugin.twitterUpdateStatusWithImage(message,texture_data, texture_data.LongLength);

		// Waits frame by frame until one of the two callbacks sets the end flag.
		while (!twitter_upload_end) {
			yield return new WaitForSeconds(0);
		}
		
		if (twitter_upload_success) {
			callback(true);
		} else {
			callback(false);
		}
	}
	
	/// <summary>
	/// Both flags are set before the popup opens, so the waiting coroutine reports the result on
	/// its next frame.
	/// </summary>
	private void tweetWithImgSuccessCallback(string result) {
		Debug.Log("Twitter Res:" + result);
		twitter_upload_end = true;
		twitter_upload_success = true;
		ShowSNSSharedWindow("Twitterへ投稿しました。");
	}
	
	private void tweetWithImgErrorCallback(string result) {
		Debug.Log("Twitter Res:" + result);
		twitter_upload_end = true;
		twitter_upload_success = false;
		ShowSNSSharedWindow("Twitterへの投稿が失敗しました。");
	}



	/// <summary>
	/// Shared by both Facebook coroutines and their callbacks. Each coroutine resets all five, then
	/// waits on them in order: init, then login, then upload.
	/// </summary>
	private bool facebook_init = false;
	private bool facebook_login_end = false;
	private bool facebook_login_success = false;
	private bool facebook_upload_end = false;
	private bool facebook_upload_success = false;

	// テクスチャURLを指定してアップロード
	private IEnumerator Facebook_ShareScreenshot_Manual(string texture_url, Action<bool> callback) {
		facebook_init = false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_upload_end = false;
		facebook_upload_success = false;
		
		FB.Init(Facebook_OnInitComplete, null, null);

		// FB.Init reports only through Facebook_OnInitComplete, so the coroutine polls the flag
		// that it sets.
		while (!facebook_init) {
			yield return new WaitForSeconds(0);
		}
		
		FB.Login("email,publish_actions", Facebook_LoginCallback);
		while (!facebook_login_end) {
			yield return new WaitForSeconds(0);
		}
		
		// A failed or cancelled login ends the coroutine with callback(false) before any post is
		// attempted.
		if (!facebook_login_success) {
			Debug.Log("Facebook Login Error.");
			callback(false);
			yield break;
		}

		FacebookDelegate shareScreenshotCallback;

		//撮影したスクリーンショットは手動スクリーンショットになる
		shareScreenshotCallback = new FacebookDelegate(Facebook_ScreenshotCallback);
		FB.Feed("", "www.facebook.com", "プレイ勇姿を共有します", "", "", texture_url, "", "", "", "", null, shareScreenshotCallback);

		while (!facebook_upload_end) {
			yield return new WaitForSeconds(0);
		}
		
		if (facebook_upload_success) {
			callback(true);
		} else {
			callback(false);
		}
	}
	
	// スクリーンショットを指定してアップロード
	private IEnumerator Facebook_ShareScreenshot_Auto(byte[] screenshot, string message, Action<bool> callback) {
		facebook_init = false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_upload_end = false;
		facebook_upload_success = false;
		
		FB.Init(Facebook_OnInitComplete, null, null);
		
		while (!facebook_init) {
			yield return new WaitForSeconds(0);
		}
		
		FB.Login("email,publish_actions", Facebook_LoginCallback);
		while (!facebook_login_end) {
			yield return new WaitForSeconds(0);
		}
		
		if (!facebook_login_success) {
			Debug.Log("Facebook Login Error.");
			callback(false);
			yield break;
		}

		var form = new WWWForm();
		form.AddBinaryData("image", screenshot, "crosssummoner_screenshot.png");
		form.AddField("message", message);

		// The reply arrives in Facebook_ScreenshotCallback, which sets the upload flags and logs
		// out.
		FB.API("me/photos", HttpMethod.POST, Facebook_ScreenshotCallback, form);

		while (!facebook_upload_end) {
			yield return new WaitForSeconds(0);
		}

		if (facebook_upload_success) {
			callback(true);
		} else {
			callback(false);
		}
	}
	
	private void Facebook_OnInitComplete() {
		facebook_init = true;
	}
	
	/// <summary>
	/// Three outcomes: logged in, error, or anything else treated as a cancel. Each one sets the
	/// end flag so the waiting loop exits.
	/// </summary>
	private void Facebook_LoginCallback(FBResult result) {
		Debug.Log("Facebook_LoginCallback");

		if (FB.IsLoggedIn) {
			facebook_login_end = true;
			facebook_login_success = true;
			Debug.Log("Facebook Login Successful!");
		} else if (result.Error != null) {
			facebook_login_end = true;
			facebook_login_success = false;
			Debug.Log("Facebook Login Error: " + result.Error);
			ShowSNSSharedWindow("Facebookへのログインが失敗しました。");
		} else {
			facebook_login_end = true;
			facebook_login_success = false;
			Debug.Log("Facebook Login Canceled");
			ShowSNSSharedWindow("Facebookへのログインがキャンセルされました。");
		}
	}
	
	/// <summary>
	/// Success is decided only by Error being null or empty.
	/// </summary>
	private void Facebook_ScreenshotCallback(FBResult result) {
		if (!string.IsNullOrEmpty(result.Error)) {
			facebook_upload_end = true;
			facebook_upload_success = false;
			ShowSNSSharedWindow("Facebookへの投稿が失敗しました。");
		} else {
			facebook_upload_end = true;
			facebook_upload_success = true;
			ShowSNSSharedWindow("Facebookへ投稿しました。");
		}

		// 連続投稿防止にログアウト
		FB.Logout();
	}
	
	/// <summary>
	/// SNS投稿報酬 可能通信
	/// </summary>
	/// <returns>The can battle normal submit.</returns>
	private IEnumerator RequestCanBattleNormalSubmit()
	{
		// The request is sent without a loading effect. The reply handler sets
		// IsConfirmSNSNormalShared even on failure, so this wait always ends once a reply arrives,
		// and the medal text then reflects whatever list is stored.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>("/battle/can_submit_normal_ss", OnReceiveCanBattleNormalSubmit);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);

		while (!IsConfirmSNSNormalShared) {
			yield return new WaitForSeconds(0);
		}

		// SNS投稿報酬を取得済みリストより、メダル入手テキストを更新する
		Step7_RewardMedalTextUpdate();
	}
	
	/// <summary>
	/// SNS投稿報酬 獲得通信
	/// </summary>
	/// <param name="snsType">Sns type.</param>
	private void RequestBattleNormalSubmit(int snsType) {
		// The SNS type is appended as the sns_type query value.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BattleNormalSubmitRes>("/battle/completed_normal_ss?sns_type=" + snsType, OnReceiveBattleNormalSubmit);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// SNS実績報酬 獲得通信
	/// </summary>
	/// <returns>The battle achievement submit.</returns>
	/// <param name="snsType">Sns type.</param>
	private IEnumerator RequestBattleAchievementSubmit(int achievementid, int snsType) {
		// Reset before the request; OnReceiveBattleAchievementSubmit sets it, which ends the wait
		// below.
		achivement_submitted_end = false;

		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BaseMsgPackDataRes>("/battle/completed_achievement_ss?battle_achievement_mst_id=" + achievementid + "&sns_type=" + snsType, OnReceiveBattleAchievementSubmit);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);

		while (!achivement_submitted_end) {
			yield return new WaitForSeconds(0);
		}
	}
	
	/// <summary>
	/// SNS投稿報酬 可能通信結果
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceiveCanBattleNormalSubmit(BattleNormalSubmitRes res)
	{
		if (res.header.IsSuccess()) {
			// Stored under the BattleNormalSubmitModel[] key that the icon and medal-text updates
			// read.
			Singleton<DataBase>.Instance.SetModel<BattleNormalSubmitModel[]>(res.battleNormalSubmit);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

		IsConfirmSNSNormalShared = true;
	}
	
	/// <summary>
	/// SNS投稿報酬 獲得通信結果
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceiveBattleNormalSubmit(BattleNormalSubmitRes res)
	{
		// Only the SNS matching requestSubmitType is checked. Example: requestSubmitType equals
		// SNSTYPE_TWITTER and the reply holds a Twitter entry with gotReward true, so the Twitter
		// success message shows and both the text and the icons refresh.
		StopLoadingIndicator();
		
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<BattleNormalSubmitModel[]>(res.battleNormalSubmit);

			bool getreward_facebook = false;
			bool getreward_twitter = false;
			
			string snsname = string.Empty;
			if(requestSubmitType == BattleNormalSubmitModel.SNSTYPE_FACEBOOK) {
				getreward_facebook = isSNSSubmitGotReward(res.battleNormalSubmit, BattleNormalSubmitModel.SNSTYPE_FACEBOOK);
				snsname = "Facebook"; 
			}
			else if(requestSubmitType == BattleNormalSubmitModel.SNSTYPE_TWITTER) {
				getreward_twitter = isSNSSubmitGotReward(res.battleNormalSubmit, BattleNormalSubmitModel.SNSTYPE_TWITTER);
				snsname = "Twitter";
			}

			if(getreward_facebook || getreward_twitter) {
				ShowSNSSharedWindow(snsname + "投稿の報酬を受け取りました。");
				Step7_RewardMedalTextUpdate();
				Step7_RewardSnsStateIconUpdate();
			}
			else {
				ShowSNSSharedWindow(snsname + "投稿の報酬を受け取れませんでした。");
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			ShowSNSSharedWindow("サーバーのエラーのため、報酬を受け取ることができませんでした。");
		}		
	}
	
	/// <summary>
	/// SNS実績報酬 獲得通信結果
	/// </summary>
	/// <param name="res">Res.</param>
	private void OnReceiveBattleAchievementSubmit(BaseMsgPackDataRes res)
	{
		StopLoadingIndicator();
		
		// Set before the success check, so the waiting coroutine resumes on failure as well.
		achivement_submitted_end = true;

		if (res.header.IsSuccess()) {
			// Even on success, achivement_submitted is set and the message shown only when
			// requestSubmitType is one of the two SNS constants.
			if(requestSubmitType == BattleNormalSubmitModel.SNSTYPE_FACEBOOK || requestSubmitType == BattleNormalSubmitModel.SNSTYPE_TWITTER) {
				achivement_submitted = true;
				ShowSNSSharedWindow("実績達成投稿の報酬を受け取りました。");
			}
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			ShowSNSSharedWindow("サーバーのエラーのため、報酬を受け取ることができませんでした。");
		}		
	}
	
	/// <summary>
	/// 指定したSNS投稿報酬を取得済みだったら真
	/// </summary>
	/// <returns><c>true</c>, if SNS submit got the reward, <c>false</c> otherwise.</returns>
	/// <param name="submitlist">Submitlist.</param>
	/// <param name="snstype">Snstype.</param>
	private bool isSNSSubmitGotReward(BattleNormalSubmitModel[] submitlist, int snstype)
	{
		// A linear scan where one matching entry with gotReward true is enough; an empty array
		// gives false. The Step 7 update methods check for a null list before calling.
		foreach(BattleNormalSubmitModel submit in submitlist) {
			if(submit.snsType == snstype && submit.gotReward == true) {
				return true;
			}
		}
		
		return false;
	}
	
	private void ShowSNSSharedWindow(string message) {
		if (NGUICamera != null) {
			// Restricts input to the 2dPOPUP layer while the window is open;
			// OnSNSShareOKButtonClicked sets it to Default.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		Step7_SNSShareWindow.SetActive(true);
		if (Step7_SNSShareOKButton != null) {
			// Registered again on every show, with the same 0.5 second delay as the other buttons.
			RegistUIButton(Step7_SNSShareOKButton, "OnSNSShareOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		Step7_SNSShareLabel.text = message;
	}
	
	/// <summary>
	/// Yes closes the window and moves on to the next capture; No only closes it. Both restore the
	/// Default layer mask.
	/// </summary>
	private void ShowSNSWarningWindow() {
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		Step7_SNSWarningWindow.SetActive(true);
		if (Step7_SNSWarningYesButton != null) {
			RegistUIButton(Step7_SNSWarningYesButton, "OnSNSWarningYesButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (Step7_SNSWarningNoButton != null) {
			RegistUIButton(Step7_SNSWarningNoButton, "OnSNSWarningNoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}
	
	private IEnumerator StartLoadingIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		
		yield return new WaitForSeconds(0);
	}
	
	private void StopLoadingIndicator() {
		Handheld.StopActivityIndicator();
	}

	#endregion
	
	#region ステップ8
	/// <summary>
	/// Seconds the tap lock in OnTouchButtonClicked stays held.
	/// </summary>
	private float WaitTime = 1.0f;
	
	private void EndStep()
	{
		// Opens input to the 2DPOPUP and DEFAULT layers once the steps are done.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
		
		#region セリフリストリクエスト
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// A clear or first clear of a non-WORLD_BOSS battle is checked before the tutorial cases,
		// so it takes the serif path even during a tutorial battle.
		if(bsm.battleType != BattleType.WORLD_BOSS && (bsm.questStepStatus == (int)QuestStepStatus.CLEAR || bsm.questStepStatus == (int)QuestStepStatus.FIRST_CLEAR)) {
			// quest_self_position is sent as the integer value of SerifPosition.RIGHT.
			string url = "/quest/get_serif_list?quest_id="+bsm.questId+"&quest_step_id="+bsm.questStepId+"&quest_self_position="+((int)SerifPosition.RIGHT);
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<SerifListRes>(url, OnReceiveSerifList);
			Singleton<APIManager>.Instance.StartConnection(api);
		}
		#endregion
		else if(TutorialManager.IsThirdBattle()) {
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ThirdBattleEnd,
			                                  (api) => {
				// The area page is opened only from the completion callback, after the tutorial
				// status request has finished.
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
					Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1, 1, false));}, PageSwitchManager.Effect.None);
			});
		}
		else if(TutorialManager.IsFourthBattle()) {
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FourthBattleEnd,
			                                  (api) => {
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
					Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1, 1, false));}, PageSwitchManager.Effect.None);
			});
		}
		else  if(TutorialManager.IsFifthBattle()) {
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FifthBattleEnd,
				                                  (api) => {
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
					Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "area_page", PageSwitchManager.Effect.Loading, new AreaPagePretask(1, 1, false));}, PageSwitchManager.Effect.None);
			});
		}
		else {
			PageSwitchUtility.ReturnFromBattleScene();
		}
	}
	
	/// <summary>
	/// The conversation page opens only when the serif list is non-empty and the stored battle type
	/// is WORLD; every other path, including a null reply, returns from the battle scene.
	/// </summary>
	private void OnReceiveSerifList(SerifListRes res)
	{
		if(res != null) {
			if(res.serifList != null) {
				// Stored even when the inner list is null or empty.
				Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
				if(res.serifList.serifList!=null && res.serifList.serifList.Length > 0) {
					BattleSelectedModel bsm = BattleSelectedModel.Get();
					// conversationState is set to After before the WORLD check, so it also changes
					// when the scene is left by ReturnFromBattleScene.
					bsm.conversationState = BattleSelectedModel.ConversationState.After;
					if(battleSelectedModel.battleType == BattleType.WORLD) {
						Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "conversation_page", PageSwitchManager.Effect.Loading, new ConversationPagePretask());
					} else {
						PageSwitchUtility.ReturnFromBattleScene();
					}
				}
				else {
					PageSwitchUtility.ReturnFromBattleScene();
				}
			}
			else {
				PageSwitchUtility.ReturnFromBattleScene();
			}
		}
		else {
			PageSwitchUtility.ReturnFromBattleScene();
		}
	}
	
	#region SNS確認ウィンドウ

	public void OnSNSShareOKButtonClicked()
	{
		// Closing the window sets the camera mask to the Default layer alone.
		Step7_SNSShareWindow.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}
	
	public void OnSNSWarningYesButtonClicked()
	{
		Step7_SNSWarningWindow.SetActive(false);
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		
		// 次のスクリーンショットから開始
		Step7_Restart();
	}
	
	public void OnSNSWarningNoButtonClicked()
	{
		Step7_SNSWarningWindow.SetActive(false);
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
	}
	
	#endregion
	
	/// <summary>
	/// The flag is only stored here and returned by GetQuickSkipState.
	/// </summary>
	public void SetQuickSkipState(bool state) {
		_enableQuickSkip = state;
	}
	
	public bool GetQuickSkipState() {
		return _enableQuickSkip;
	}
	#endregion

	/// <summary>
	/// Removes the PartyModel array from DataBase.
	/// </summary>
	private void deleteModel() {
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
	}
}
