/*
 * Runs the login screen: it plays an opening logo that the player can tap or Escape past, preloads
 * home data, and on the login tap either takes the tutorial path or logs the player out and back
 * in. On the tutorial path, a stored unfinished battle is offered through one popup window. Its
 * Yes and No buttons are re-registered as the popup moves between the notice state and the
 * discard-confirm state. The `isFailedStartPendingBattle` flag and the camera's event mask are
 * shared between the popup steps and the request-failure handler. It also registers the game's
 * fonts in DataBase and can read a build timestamp from a PE file header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Master;
using NativePlugin;

public class LoginPageController : UIControllerBase
{
	public GameObject OpeningRoot;
	public GameObject OpeningCI;
	public GameObject OpeningTitle;
	public GameObject NGUIRoot;
	public GameObject OpeningTouch;
	public GameObject LoginButton;
	public GameObject ContinueButton;
	public GameObject ToAgreementPageButton;
	public UILabel BuildTimeLabel;
	public UILabel InviteIDLabel;
	public UILabel VersionLabel;
	public GameObject PendingBattlePopupWindow;
	public UILabel PendingBattleTitleLabel;
	public UILabel PendingBattleTextLabel;
	public string PendingBattleNoticeTitle;
	[LongText]
	public string PendingBattleNoticeText;
	public string PendingBattleConfirmTitle;
	[LongText]
	public string PendingBattleConfirmText;
	public GameObject PendingBattlePopupYesButton;
	public GameObject PendingBattlePopupNoButton;
	public UICamera NguiCamera;

	/// <summary>
	/// Set only by OnFailedRequest; once true, the next login tap skips the pending-battle popup
	/// and goes straight to StartGame.
	/// </summary>
	private bool isFailedStartPendingBattle;

	private void Awake()
	{
		// フォント設定
		setFont();

		// タッチイベント登録
		if (OpeningTouch != null)
		{
			// The opening overlay's click sound is disabled right after registration, so tapping
			// past the logo is silent. LoginButton gets the same treatment because
			// OnLoginButtonClicked plays its own start sound.
			RegistUIButton(OpeningTouch, "OnOpeningAreaClicked", UIButtonMessage.Trigger.OnClick);
			CustomUIPlaySound cups = OpeningTouch.GetComponent<CustomUIPlaySound>();
			if (cups != null)
			{
				cups.enabled = false;
			}
		}

		if (ContinueButton != null)
		{
			RegistUIButton(ContinueButton, "OnContinueButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		if (LoginButton != null)
		{
			RegistUIButton(LoginButton, "OnLoginButtonClicked", UIButtonMessage.Trigger.OnClick);
			CustomUIPlaySound cups = LoginButton.GetComponent<CustomUIPlaySound>();
			if (cups != null)
			{
				cups.enabled = false;
			}
		}

		if (ToAgreementPageButton != null)
		{
			RegistUIButton(ToAgreementPageButton, "OnToAgreementPageButtonClicked", UIButtonMessage.Trigger.OnClick);
		}

		BuildTimeLabel.text = string.Empty;

		// From here on OpeningCI and OpeningTitle refer to the spawned children, not the assigned
		// prefabs, so Update and DestroyOpeningCI act on the live instances.
		OpeningCI = NGUITools.AddChild(OpeningRoot, OpeningCI);
		OpeningTitle = NGUITools.AddChild(OpeningRoot, OpeningTitle);
		UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// Appends to whatever text the label already has, so the label's own text works as a
		// prefix.
		InviteIDLabel.text += userDataModel.inviteId.ToString();
		VersionLabel.text += "1.7.2";

		preloadHomeData();
	}

	void OnEnable()
	{
		SetAtlasTexture();

		// A banned user gets no opening logo or tap overlay at all.
		if (Singleton<PageSwitchManager>.Instance.IsBanUser())
		{
			DestroyOpeningCI();
		}
	}
	
	private void Update()
	{
		if (OpeningCI != null)
		{
			// The logo is removed on its own as soon as its animation stops playing.
			if (OpeningCI.animation.isPlaying == false)
			{
				DestroyOpeningCI();
			}
		}

		// Escape first skips the opening, but only while both the logo and the tap overlay still
		// exist. After DestroyOpeningCI has nulled them, Escape quits the application.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (OpeningCI != null && OpeningTouch != null)
			{
				DestroyOpeningCI();
			}
			else
			{
				Application.Quit();
			}
		}
	}

	private void DestroyOpeningCI()
	{
		if (OpeningCI != null)
		{
			Destroy(OpeningCI);
			OpeningCI = null;
		}

		if (OpeningTouch != null)
		{
			Destroy(OpeningTouch);
			OpeningTouch = null;
		}
	}

	// 開始時タッチ
	private void OnOpeningAreaClicked()
	{
		DestroyOpeningCI();
	}

	// ログインボタンをクリックした時
	private void OnLoginButtonClicked()
	{
		// The collider is disabled and the handler unregistered later in this method so a second
		// tap can't start login twice; OnFailedRequest turns both back on.
		BoxCollider box = LoginButton.GetComponent<BoxCollider>();
		if (box != null)
		{
			box.enabled = false;
		}

		Singleton<SoundManager>.Instance.PlaySE("start01");

		// チュートリアルステップ記録
		UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		TutorialDebugMode tutorialDebugMode = GameObject.FindObjectOfType<TutorialDebugMode>();
		// The tutorial/pending-battle path needs both the user model and a TutorialDebugMode
		// object in the scene; otherwise the player is fully logged out and logged in again, and
		// OnFinishLogin runs afterwards.
		if (userDataModel != null && tutorialDebugMode != null)
		{
			FooterMenuUtility.SetIsFooterDisable(false);

			var isInquirePendingBattle = true;
			if (userDataModel.tutorialStep <= TutorialManager.lastStep)
			{
				TutorialManager.inTutorial = true;
				// A step below firstStep is raised to firstStep; e.g. with firstStep 1, a stored
				// step of 0 resumes the tutorial at step 1.
				userDataModel.tutorialStep = Mathf.Clamp(userDataModel.tutorialStep, TutorialManager.firstStep, TutorialManager.lastStep);
				tutorialDebugMode.StartFrom = (TutorialDebugMode.TutorialStep)userDataModel.tutorialStep;

				// This flag is passed on as isAllowNo, so at step 25 or lower the popup's No
				// button stays unregistered and greyed.
				if (userDataModel.tutorialStep <= 25)
				{
					isInquirePendingBattle = false;
				}
			}

			InquirePendingBattle(isInquirePendingBattle);
		}
		else
		{
			Singleton<PageLoader>.Instance.DestroyPageAll(string.Empty);
			Singleton<ConnectionTaskManager>.Instance.FinishAllTask();
			Singleton<LoginManager>.Instance.Logout();
			Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(new LoginOnFinish(OnFinishLogin));
			Singleton<LoginManager>.Instance.ReLogin();
		}

		UnregistUIButton(LoginButton);
	}

	public void OnContinueButtonClicked()
	{
		MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = true;

		FooterMenuUtility.SetIsFooterDisable(true);

		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_migration_enter_page",
														 PageSwitchManager.Effect.Loading,
														 PageSwitchManager.LoadType.Clean,
														 new MenuMigrationPublicationPretask());
	}

	public void OnToAgreementPageButtonClicked()
	{
		MenuAgreementPageController.PageSettings = 1;

		FooterMenuUtility.SetIsFooterDisable(true);

		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_agreement_page",
														 PageSwitchManager.Effect.Fade,
														 PageSwitchManager.LoadType.Clean,
														 new MenuAgreementPagePretask());
	}

	public void InquirePendingBattle(bool isAllowNo = true)
	{
		if(isFailedStartPendingBattle)
		{
			StartGame();
			return;
		}

		var pendingBattleModel = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
		// A missing model or a pendingBattleId of 0 means there is no battle to resume.
		if(pendingBattleModel == null || pendingBattleModel.pendingBattleId == 0)
		{
			StartGame();
			return;
		}

		ShowPendingBattleNoticePopup(isAllowNo);

		// Limits NGUI input to the popup layer so only the popup can be pressed while it is shown;
		// OnFailedRequest restores the default layer.
		NguiCamera.eventReceiverMask = (LayerMask)(1 << Config.LAYER_2DPOPUP);
		PendingBattlePopupWindow.SetActive(true);
	}

	// 未終戦バトル開始の通知領域/OKボタン押下イベント.
	void OnClickPendingBattleNoticeYesButton()
	{
		var pendingBattleModel = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
		var groupTask = new GroupConnectionTask();
		var canStartPendingBattle = groupTask.AddRequest<BattleCanStartPendingBattleRequest>(null);
		canStartPendingBattle.SetId(pendingBattleModel.pendingBattleId);
		canStartPendingBattle.SetOnError(OnFailedRequest);
		groupTask.OnSuccess = OnFinishCanStartPendingBattleTask;
		groupTask.Enqueue(PageSwitchManager.Effect.InPageLoading);
		// The popup is hidden as soon as the request is queued; the result arrives later in
		// OnFinishCanStartPendingBattleTask or OnFailedRequest.
		PendingBattlePopupWindow.SetActive(false);
	}

	// 未終戦バトル開始APIリクエスト失敗時の処理.
	void OnFailedRequest(MsgPackDataHeader header)
	{
		// This handler serves both the can-start request and the deny request. It restores input
		// and the login button so the player can tap again, and sets the flag so that tap bypasses
		// the popup.
		NguiCamera.eventReceiverMask = (LayerMask)(1 << Config.LAYER_DEFAULT);
		LoginButton.GetComponent<BoxCollider>().enabled = true;
		RegistUIButton(LoginButton, "OnLoginButtonClicked", UIButtonMessage.Trigger.OnClick);
		isFailedStartPendingBattle = true;
	}

	// 未終戦開始開始APIリクエスト成功時の処理.
	void OnFinishCanStartPendingBattleTask()
	{
		var battleSelectedModel = BattleSelectedModel.Get();
		// Marks the upcoming battle scene as a resumed battle. In the tutorial, the saved step is
		// copied into TutorialManager before switching.
		battleSelectedModel.IsPendingBattle = true;
		if (TutorialManager.inTutorial)
		{
			var userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			TutorialManager.step = userDataModel.tutorialStep;
		}
		PageSwitchUtility.GotoBattleScene();
	}

	// 未終戦バトル開始の通知領域/Noボタン押下イベント.
	void OnClickPendingBattleNoticeNoButton()
	{
		// Moves the shared popup into its discard-confirm state.
		ShowPendingBattleConfirmPopup();
	}

	// 未終戦バトルを破棄する確認ダイアログの/OKボタン押下イベント.
	void OnClickPendingBattleConfirmYesButton()
	{
		var groupTask = new GroupConnectionTask();
		var cancelPendingBattle = groupTask.AddRequest<BattleDenyPendingBattleRequest>(null);
		cancelPendingBattle.SetOnError(OnFailedRequest);
		groupTask.OnSuccess = () =>
		{
			StartGame();
		};
		// Only a successful deny request continues into StartGame.
		groupTask.Enqueue(PageSwitchManager.Effect.InPageLoading);
	}
	
	// 未終戦バトルを破棄する確認ダイアログの/Noボタン押下イベント.
	void OnClickPendingBattleConfirmNoButton()
	{
		// Called without an argument, so isAllowNo is true and the notice's No button gets its
		// handler again.
		ShowPendingBattleNoticePopup();
	}

	// 未終戦バトルを開始するかを問うダイアログを表示する.
	void ShowPendingBattleNoticePopup(bool isAllowNo = true)
	{
		var pendingBattleModel = Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
		PendingBattleTitleLabel.text = PendingBattleNoticeTitle;
		// The notice text is a format string: {0} receives finishTime and {1} receives
		// remainCount.
		PendingBattleTextLabel.text = string.Format(PendingBattleNoticeText, pendingBattleModel.finishTime, pendingBattleModel.remainCount);

		RegistUIButton(PendingBattlePopupYesButton, "OnClickPendingBattleNoticeYesButton", UIButtonMessage.Trigger.OnClick);
		if(isAllowNo)
		{
			
			RegistUIButton(PendingBattlePopupNoButton, "OnClickPendingBattleNoticeNoButton", UIButtonMessage.Trigger.OnClick);
		}
		else
		{
			// Assumes the No button's first child holds the UISprite and that child's first child
			// holds the UIGradientLabel; both are greyed to show the button is inactive.
			PendingBattlePopupNoButton.transform.GetChild(0).GetComponent<UISprite>().color = Color.gray;
			PendingBattlePopupNoButton.transform.GetChild(0).GetChild(0).GetComponent<UIGradientLabel>().color = Color.gray;
		}
	}

	// 未終戦バトルを破棄するかを問うダイアログを表示する.
	void ShowPendingBattleConfirmPopup()
	{
		PendingBattleTitleLabel.text = PendingBattleConfirmTitle;
		PendingBattleTextLabel.text  = PendingBattleConfirmText;

		RegistUIButton(PendingBattlePopupYesButton, "OnClickPendingBattleConfirmYesButton", UIButtonMessage.Trigger.OnClick);
		RegistUIButton(PendingBattlePopupNoButton,  "OnClickPendingBattleConfirmNoButton",  UIButtonMessage.Trigger.OnClick);
	}

	public void StartGame()
	{
		// Tutorial players start from the step set in OnLoginButtonClicked, and if no
		// TutorialDebugMode object is found nothing happens. All other players go to the home
		// page.
		if (TutorialManager.inTutorial)
		{
			TutorialDebugMode tutorialDebugMode = GameObject.FindObjectOfType<TutorialDebugMode>();
			if (tutorialDebugMode != null)
			{
				tutorialDebugMode.StartTutorial();
			}
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("home_page",
															 PageSwitchManager.Effect.Loading,
															 PageSwitchManager.LoadType.Clean,
															 new HomePagePretask(false));
		}
	}

	public static string GetScriptBuildDateTime()
	{
		string buildTime = string.Empty;
		buildTime = NativeInterfacePlugin.GetBuildTime();
		return buildTime;
	}

	#region GetBuildDateTime
	/// <summary>
	/// ビルド時刻を取得する
	/// </summary>
	/// <param name="objectPath">実行ファイルのパス(file://～の形式じゃない)</param>
	/// <returns>ビルド日時</returns>
	public static DateTime GetBuildDateTime(string objectPath)
	{
		DateTime dt = new DateTime();
		
		if (File.Exists(objectPath))
		{
			// PEファイル取得
			byte[] buffer = new byte[Math.Max(Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)), 4)];
			using (FileStream fs = new FileStream(objectPath, FileMode.Open, FileAccess.Read))
			{
				// In the PE format, offset 60 (0x3C) holds the 4-byte position of the "PE\0\0"
				// signature. The read after the seek skips that signature, and the next read fills
				// the file header that follows it.
				fs.Position = 60;
				fs.Read(buffer, 0, 4);
				fs.Position = BitConverter.ToUInt32(buffer, 0);
				fs.Read(buffer, 0, 4);
				fs.Read(buffer, 0, buffer.Length);
			}

			// ファイルデータから構造体をピン止め
			GCHandle pinnedHeader = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				// 構造体に入っている情報を取る
				_IMAGE_FILE_HEADER header = (_IMAGE_FILE_HEADER)Marshal.PtrToStructure(pinnedHeader.AddrOfPinnedObject(), typeof(_IMAGE_FILE_HEADER));
				
				// TimeDateStamp is seconds since 1970-01-01 UTC. Multiplying by 10,000,000
				// converts it to 100-ns ticks; e.g. 86400 becomes 1970-01-02 00:00 UTC before
				// conversion to local time.
				dt = new DateTime(1970, 1, 1) + new TimeSpan(header.TimeDateStamp * 10000000L);

				return TimeZone.CurrentTimeZone.ToLocalTime(dt);
			}
			finally
			{
				pinnedHeader.Free();
			}
		}

		return dt;
	}

	/// <summary>
	/// PEファイルのヘッダ
	/// から
	/// ビルドしたときのタイムスタンプを取得するときに使う構造体
	/// </summary>
	private struct _IMAGE_FILE_HEADER
	{
		public UInt16 Machine;
		public UInt16 NumberOfSections;
		public UInt32 TimeDateStamp;
		public UInt32 PointerToSymbolTable;
		public UInt32 NumberOfSymbols;
		public UInt16 SizeOfOptionalHeader;
		public UInt16 Characteristics;
	}
	#endregion

	private void OnFinishLogin()
	{
		// Runs after ReLogin. It reloads the login page inside main_scene with a fresh pretask.
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();

		// メニュー画面へのエミュレートページ遷移.
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
															"login_page",
															PageSwitchManager.Effect.Loading,
															new LoginPagePretask(true));
	}

	/// <summary>
	/// 開始時ログイン完了後、ホーム画面で最初に使うデータをロードする
	/// </summary>
	private void preloadHomeData()
	{
		//ホーム画面で最初に使うデータを取得しておく
		GroupConnectionTask groupTask = new GroupConnectionTask();
		groupTask.AddRequest<HomeRequest, HomeDataModel>(null);            //ホームデータ取得
		groupTask.AddRequest<HomeGetFieldSummaryListRequest, FieldSummaryModel[]>(null);   //進行度取得
		groupTask.AddRequest<HomeGetRankingRewardRequest, EventQuestGetRankingRewardModel[]>(null);
		groupTask.AddRequest<InfoGetHomeBannersRequest, BannerInfoModel[]>(null);
		// The four requests are sent as one group with no loading effect. Their responses are not
		// read here; only the request is started early.
		groupTask.Enqueue(PageSwitchManager.Effect.PretaskNone);        //送信
	}

	// ゲーム用のフォントをスクリプタブルオブジェクトとしてまとめてDataBaseに登録する
	private void setFont()
	{
		// Without the FontNameList text asset, no FontModel is registered at all.
		TextAsset tx = Resources.Load("FontNameList") as TextAsset;

		if (tx == null)
		{
			return;
		}

		UnityEngine.Object[] assetList = Resources.LoadAll("Font");

		// Every loaded GameObject is added to the list, including those without a UIFont.
		if (assetList.Length > 0)
		{
			List<GameObject> fontObjList = new List<GameObject>();

			foreach (UnityEngine.Object asset in assetList)
			{
				GameObject obj = asset as GameObject;
				if (obj == null)
				{
					continue;
				}
				fontObjList.Add(obj);

				UIFont targetUIFont = obj.GetComponent<UIFont>();
				if (targetUIFont == null)
				{
					continue;
				}

				using (StringReader reader = new StringReader(tx.text))
				{
					while (reader.Peek() >= 0)
					{
						// Each line of FontNameList is "prefab name,asset bundle asset name". The
						// first line whose prefab name matches this asset ends the search.
						string[] data = reader.ReadLine().Split(',');      //0:Prefab名 1:AssetName
						string prefabName = data[0];
						string assetName = data[1];

						if (asset.name == prefabName)
						{
							// A font already assigned on the prefab is kept; only empty ones are
							// filled from the "font" asset bundle.
							if (targetUIFont.dynamicFont == null)
							{
								Font font = AssetbundleListModel.getAssetBundle<Font>("font", assetName);
								targetUIFont.dynamicFont = font;
							}

							break;
						}
					}
				}
			}

			FontModel fontModel = ScriptableObject.CreateInstance<FontModel>();
			fontModel.fontObjList = fontObjList;
			Singleton<DataBase>.Instance.SetModel<FontModel>(fontModel);
		}
	}
}
