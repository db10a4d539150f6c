/*
 * Runs the friend-invitation page. Each time the page is enabled it reloads the InviteDataModel
 * from the DataBase singleton and fills the labels with the invite ID, the event period, the
 * invite count and the received rewards. The share buttons build an invite message from the
 * model's template and hand it to mail, LINE, Twitter or Facebook; the social ones first show a
 * confirm popup. An ID-entry popup posts a friend's ID to the server and refreshes the page from
 * the reply. The popups share one pattern: show the window, restrict the NGUI camera to the
 * 2dPOPUP layer and move the footer menu to the default layer, with the close methods undoing
 * both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class MenuInvitationPageController : UIControllerBase {
	// Inspectorから設定するフィールド
	public UILabel InviteCountLabel;
	public UILabel IDLabel;
	public UILabel TimeCount;

	public GameObject InviteIdCopyButton;
	public GameObject InviteIdButton;
	public GameObject LineButton;
	public GameObject MailButton;
	public GameObject TwitterButton;
	public Camera NGUICamera;
	public GameObject PopupWindow;
	public UILabel TitleLabel;
	public UILabel BodyLabel;

	public GameObject IDEntryPopupWindow;
	public UILabel IDEntryTitleLabel;
	public UILabel IDEntryBodyLabel;
	public UILabel IDEntryErrorLabel;
	public UILabel InputLabel;
	public GameObject ItemGetLabel;
	public GameObject IDEntryOKButton;
	public GameObject IDEntryCancelButton;
	
	public UILabel InvitePageInfoLabel;
	public UILabel InviteReceivedItemLabel;

	/// <summary>
	/// Groups the four shared popup buttons; each open method turns on only the ones it needs,
	/// after InitPopupWindowButton has hidden all four.
	/// </summary>
	[Serializable]
	public class ButtonList
	{
		public GameObject CenterOKButton;
		public GameObject CenterReturnButton;
		public GameObject LeftCancelButton;
		public GameObject RightOKButton;
	}
	
	public ButtonList PopupWindowButton;

	/// <summary>
	/// Not set by hand: InitData and GetReplacedPlaceholderInviteMessage replace it from the
	/// DataBase.
	/// </summary>
	[HideInInspector]
	public InviteDataModel inviteDataModel;

	/// <summary>
	/// Handshake flags between the Facebook callbacks and the Facebook_Feed_Message coroutine,
	/// which polls them once per frame.
	/// </summary>
	bool facebook_init;
	bool facebook_login_end;
	bool facebook_login_success;
	bool facebook_feed_end;
	bool facebook_feed_success;

	private void Awake()
	{
		if (InviteIdCopyButton != null) {
			RegistUIButton(InviteIdCopyButton, "OnInviteIdCopyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (InviteIdButton != null) {
			RegistUIButton(InviteIdButton, "OnInviteIdButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (LineButton != null) {
			RegistUIButton(LineButton, "OnLINEButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (MailButton != null) {
			RegistUIButton(MailButton, "OnMailButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (TwitterButton != null) {
			RegistUIButton(TwitterButton, "OnTwitterButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	/// <summary>
	/// Runs on every enable, so the atlas, the input mask and the labels are refreshed from the
	/// current model even after the page was hidden and shown again.
	/// </summary>
	private void OnEnable()
	{
		// アトラスの貼り付け
		SetAtlasTexture();
		
		// 入力有効範囲変更
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		
		// データの初期化
		InitData();
	}
	
	public void InitData() {
		// If the DataBase holds no InviteDataModel, nothing below runs and every label keeps its
		// previous text.
		inviteDataModel = Singleton<DataBase>.Instance.GetModel<InviteDataModel> ();
		if (inviteDataModel != null) {
			TimeCount.text = string.Format("開催期間：{0} ~ {1}", inviteDataModel.inviteConfig.dpstart.ToString(), inviteDataModel.inviteConfig.dpend.ToString ());

			// The bracketed hex code and [-] are NGUI colour markup that tints only the inserted
			// value.
			IDLabel.text = string.Format("[FEB00A]{0}[-]", inviteDataModel.inviteId);
			// Once the count reaches the cap, the cap itself is shown with a red MAX; a count of
			// 12 against a maximum of 10 displays 10 (MAX).
			if (inviteDataModel.inviteConfig.inviteMaxCount <= inviteDataModel.inviteCount) {
				InviteCountLabel.text = string.Format("招待した友達の人数：[FEB00A]{0}[-] 人 [ff0000](MAX)[-]"
				                                      , inviteDataModel.inviteConfig.inviteMaxCount.ToString());
			} else {
				InviteCountLabel.text = string.Format("招待した友達の人数：[FEB00A]{0}[-] 人"
						                             , inviteDataModel.inviteCount.ToString());
			}

			// Only trailing newline characters are trimmed, here and in the reward list, so line
			// breaks inside the text are kept.
			char[] charsToTrim = { '\n' };
			if (inviteDataModel.inviteConfig.pageInfo != null) {
				InvitePageInfoLabel.text = string.Format("{0}", inviteDataModel.inviteConfig.pageInfo.ToString().TrimEnd(charsToTrim));
			}

			// Each item of each received reward becomes one line made of its name, " × ", its num
			// and its txt suffix; for example, name Potion, num 2 and an empty txt give "Potion ×
			// 2".
			if (inviteDataModel.receivedReward != null && inviteDataModel.receivedReward.Length > 0) {
				string itemName = string.Empty;
				for (int i = 0; i < inviteDataModel.receivedReward.Length; i++) {
					InviteRewardItemModel[] rewardItems = inviteDataModel.receivedReward[i].reward;
					for (int j = 0; j < rewardItems.Length; j++) {
						itemName += string.Format("{0} × {1}{2}\n", rewardItems[j].name, rewardItems[j].num, rewardItems[j].txt);
					}
				}
				// 文字列最後の改行を削除する
				itemName = itemName.TrimEnd(charsToTrim);
				InviteReceivedItemLabel.text = itemName;
			}
		}
	}

	//================================================================
	// 招待IDコピー
	//================================================================
	public void OnInviteIdCopyButtonClicked()
	{
		// Copies the raw ID, not the colour-marked text shown in IDLabel.
		UIControllerUtility.CopyToClipBoard(inviteDataModel.inviteId);
		string title = "コピー確認";
		string bodyText = "あなたの招待IDをコピーしました。";
		OpenNoticePopupWindow(title, bodyText);
	}

	//================================================================
	// 招待IDクリック
	//================================================================
	public void OnInviteIdButtonClicked()
	{
		// Clears any earlier entry and puts the body and note labels back where they sit while the
		// reward list is shown, undoing the layout that ShowErrorIDAuthenticationPopup may have
		// applied.
		InputLabel.text = null;
		string titleText = "友達の招待IDを入力";
		string bodyText = "友達のID入力で以下のアイテムをGET！";
		IDEntryBodyLabel.transform.localPosition = new Vector3 (0, 52.5f, 0);
		string errorText = "※招待ID認証ができるのは1回のみとなります。";
		IDEntryErrorLabel.transform.localPosition = new Vector3 (0, -63.5f, 0);
		InviteReceivedItemLabel.gameObject.SetActive (true);
		OpenNoticeIDEntryPopupWindow(titleText, bodyText, errorText);
	}

	/// <summary>
	/// Keeps the ID-entry popup open, hides the reward list and moves the body label from 52.5 to
	/// 12.5 and the note from -63.5 to -30, with the error text replacing the body.
	/// </summary>
	public void ShowErrorIDAuthenticationPopup()
	{
		InviteReceivedItemLabel.gameObject.SetActive (false);
		string bodyText = string.Format("入力されたIDが間違っています。{0}招待IDを確認後、再度入力してください。"
		                                , System.Environment.NewLine);
		IDEntryBodyLabel.transform.localPosition = new Vector3 (0, 12.5f, 0);
		IDEntryErrorLabel.transform.localPosition = new Vector3 (0, -30, 0);
		if (IDEntryBodyLabel != null) {
			IDEntryBodyLabel.text = bodyText;
		}
	}

	//================================================================
	// メールで招待する
	//================================================================
	public void OnMailButtonClicked()
	{
		// The subject and the body are percent-encoded separately because each becomes its own
		// query value of the mailto address.
		string title = WWW.EscapeURL ("クロスサマナー招待メール");
		string body = GetReplacedPlaceholderInviteMessage ();
		body = System.Uri.EscapeDataString (body);
		string url = string.Format ("mailto:{0}?subject={1}&body={2}"
		                            , "" // 送信先は無し
		                            , title
		                            , body);
		Application.OpenURL(url);
	}
	
	//================================================================
	// LINEで招待する
	//================================================================
	public void OnLINEButtonClicked()
	{
		// This only opens a confirm popup; the post itself happens in OnLINEPostButtonClicked, the
		// method name the popup's OK button is registered with.
		string title = "LINE投稿確認";
		string bodyText = string.Format("LINEにメッセージを投稿します。{0}よろしいですか？"
		                                , System.Environment.NewLine);
		OpenConfirmPopupWindow(title, bodyText, "OnLINEPostButtonClicked");
	}
	
	public void OnLINEPostButtonClicked()
	{
		// The confirm popup is closed first, which restores the input mask and the footer before
		// control passes to the native plugin.
		ClosePopupWindow();

		NativePlugin.NativeInterfacePlugin.InitPlugin();

		string message = GetReplacedPlaceholderInviteMessage();
		// Line breaks are removed, and then the flattened text is percent-encoded as the text
		// value of the linepaste address sent to the plugin.
		message = message.Replace (System.Environment.NewLine, string.Empty);
		message = System.Uri.EscapeDataString(message);
		string str = "linepaste:///?text=" + message;
		NativePlugin.NativeInterfacePlugin.lineSendMessageSend (str);
	}

	//================================================================
	// Facebookで招待する
	//================================================================
	public void OnFacebookButtonClicked()
	{
		string title = "Facebook投稿確認";
		string bodyText = string.Format("Facebookにメッセージを投稿します。{0}よろしいですか？"
		                                , System.Environment.NewLine);
		OpenConfirmPopupWindow(title, bodyText, "OnFacebookPostButtonClicked");
	}
	
	public void OnFacebookPostButtonClicked()
	{
		ClosePopupWindow();
		// The message is built now, and the init, login and feed steps continue across frames in a
		// coroutine.
		StartCoroutine (Facebook_Feed_Message (GetReplacedPlaceholderInviteMessage ()));
	}

	//================================================================
	// Twitterで招待する
	//================================================================
	public void OnTwitterButtonClicked()
	{
		Debug.Log ("---> OnTwitterButtonClicked");
		string title = "Twitter投稿確認";
		string bodyText = string.Format("Twitterにメッセージを投稿します。{0}よろしいですか？"
		                                , System.Environment.NewLine);
		OpenConfirmPopupWindow(title, bodyText, "OnTwitterPostButtonClicked");
	}
	
	public void OnTwitterPostButtonClicked()
	{
		ClosePopupWindow();

		NativePlugin.NativeInterfacePlugin.InitPlugin();
		// The tweet's result (tweetSuccessCallback/tweetErrorCallback) comes back to this page.
		FindObjectOfType<NativePlugin.NativeInterfacePlugin>().TwitterController = gameObject;

		NativePlugin.NativeInterfacePlugin.twitterUpdateStatus (GetReplacedPlaceholderInviteMessage());
	}

	/// <summary>
	/// Both tweet callbacks ignore the result string and only report success or failure with a
	/// notice popup.
	/// </summary>
	public void tweetSuccessCallback(string result) {
		string title = "Twitter投稿";
		string bodyText = "Twitterへ投稿しました。";
		OpenNoticePopupWindow(title, bodyText);
	}

	public void tweetErrorCallback(string result) {
		string title = "Twitter投稿";
		string bodyText = "Twitterへの投稿が失敗しました。";
		OpenNoticePopupWindow(title, bodyText);
	}


	/// <summary>
	/// Treats an InviteDataRes like a successful ID check by storing the new model and redrawing
	/// the labels, but it shows no popup; failures are only logged.
	/// </summary>
	public void OnGetReviewRewardResult(InviteDataRes res)
	{
		if (res.header.IsSuccess()) 
		{
			// データセットアップ
			Singleton<DataBase>.Instance.SetModel(res.inviteData);
			InitData();
		}
		else
		{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	
	/// <summary>
	/// Hides the return button and the main popup, and restores the default input layer and the
	/// footer layer.
	/// </summary>
	public void OnPopupButtonClicked()
	{
		// 閉じるボタンを非表示
		PopupWindowButton.CenterReturnButton.SetActive(false);
		
		// 入力有効範囲変更
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		
		// ポップアップウィンドウ
		PopupWindow.SetActive(false);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Restores the default input mask and the footer layer, but leaves any popup window active.
	/// </summary>
	public void ExecuteBackMessage()
	{
		Debug.Log("ExecuteBackMessage  UnitTopPageController");
		
		// 入力有効範囲変更
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	//================================================================
	// 招待IDの認証
	//================================================================
	public void OnReceiveInviteResult(InviteDataRes res)
	{
		// Receives the reply to the request started in ConfirmIDEntryPopupWindow. On success the
		// server's model replaces the stored one and InitData redraws the page before the notice
		// opens. On failure the server's errorMessage becomes the notice body.
		string title, bodyText;
		if (res.header.IsSuccess()) 
		{
			// データセットアップ
			Singleton<DataBase>.Instance.SetModel(res.inviteData);
			InitData();
			title = "認証成功";
			bodyText = string.Format("招待IDの認証に成功しました。{0}召喚石はプレゼントボックス 、{1}アイテムはアイテム一覧で確認できます。"
			                         , System.Environment.NewLine, System.Environment.NewLine);
			
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
			title = "認証エラー";
			bodyText = res.header.errorMessage;
		}

		OpenNoticePopupWindow(title, bodyText);
	}
	
	/// <summary>
	/// OkButtonCallBackFunction is the name of a method on this controller and is registered on the
	/// right OK button, so the confirmed action runs only when OK is tapped; the left button only
	/// closes the popup.
	/// </summary>
	public void OpenConfirmPopupWindow( string TitleText, string BodyText ,string OkButtonCallBackFunction )
	{
		// Clearing all four buttons first keeps the OK registration of an earlier popup from
		// firing on this one.
		InitPopupWindowButton();
		
		if (TitleLabel != null) {
			TitleLabel.text = TitleText;
		}
		if (BodyLabel != null) {
			BodyLabel.text = BodyText;
		}
		
		if (PopupWindowButton.LeftCancelButton != null) {
			PopupWindowButton.LeftCancelButton.SetActive(true);
			RegistUIButton(PopupWindowButton.LeftCancelButton, "ClosePopupWindow", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (PopupWindowButton.RightOKButton != null) {
			PopupWindowButton.RightOKButton.SetActive(true);
			RegistUIButton(PopupWindowButton.RightOKButton, OkButtonCallBackFunction, UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		if (PopupWindow != null) {
			PopupWindow.SetActive(true);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		
		// フッターメニュー無効
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
	}
	
	/// <summary>
	/// Same sequence as the confirm popup, but with a single centre OK button that only closes.
	/// </summary>
	public void OpenNoticePopupWindow( string TitleText, string BodyText )
	{
		InitPopupWindowButton();
		
		if (TitleLabel != null) {
			TitleLabel.text = TitleText;
		}
		if (BodyLabel != null) {
			BodyLabel.text = BodyText;
		}
		
		if (PopupWindowButton.CenterOKButton != null) {
			PopupWindowButton.CenterOKButton.SetActive(true);
			RegistUIButton(PopupWindowButton.CenterOKButton, "ClosePopupWindow", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		if (PopupWindow != null) {
			PopupWindow.SetActive(true);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		
		// フッターメニュー無効
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
	}

	/// <summary>
	/// Unlike the other popups, this one does not reset the shared buttons; it registers its own
	/// cancel and OK buttons, and CloseIDEntryPopupWindow unregisters them again.
	/// </summary>
	public void OpenNoticeIDEntryPopupWindow( string TitleText, string BodyText, string ErrorText )
	{
		if (IDEntryTitleLabel != null) {
			IDEntryTitleLabel.text = TitleText;
		}
		if (IDEntryBodyLabel != null) {
			IDEntryBodyLabel.text = BodyText;
		}
		if (IDEntryErrorLabel != null) {
			IDEntryErrorLabel.text = ErrorText;
		}
		
		if (IDEntryCancelButton != null) {
			IDEntryCancelButton.SetActive(true);
			RegistUIButton(IDEntryCancelButton, "CloseIDEntryPopupWindow", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if (IDEntryOKButton != null) {
			IDEntryOKButton.SetActive(true);
			RegistUIButton(IDEntryOKButton, "ConfirmIDEntryPopupWindow", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		
		if (IDEntryPopupWindow != null) {
			IDEntryPopupWindow.SetActive(true);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		
		// フッターメニュー無効
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
	}

	/// <summary>
	/// ゲストID認証確定
	/// </summary>
	public void ConfirmIDEntryPopupWindow()
	{
		// An empty entry, or the input's placeholder text, counts as no ID; it shows the error
		// layout and keeps the popup open.
		if (InputLabel.text.Length == 0 || InputLabel.text == "タップして入力") {
			ShowErrorIDAuthenticationPopup();
		} else {
			// Closing the popup leaves InputLabel's text in place, so the next line still reads
			// the entered ID.
			CloseIDEntryPopupWindow();
			InviteIdReq inviteIdReq = new InviteIdReq(InputLabel.text);
			MsgPackDataAPI API = MsgPackDataAPI.CreatePostConnection("/menu/receive_invite", inviteIdReq, (InviteDataRes res) => {
				OnReceiveInviteResult(res);
			});
			Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);
		}
	}
	
	/// <summary>
	/// ゲストID認証ポップアップ閉じる
	/// </summary>
	public void CloseIDEntryPopupWindow()
	{
		// Also hides the item-get label and unregisters both entry buttons, so the next
		// OpenNoticeIDEntryPopupWindow registers them again.
		ItemGetLabel.SetActive(false);
		if (IDEntryCancelButton != null) {
			UnregistUIButton(IDEntryCancelButton);
			IDEntryCancelButton.SetActive(false);
		}
		if (IDEntryOKButton != null) {
			UnregistUIButton(IDEntryOKButton);
			IDEntryOKButton.SetActive(false);
		}
		
		if(IDEntryPopupWindow != null) {
			IDEntryPopupWindow.SetActive(false);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void ClosePopupWindow()
	{
		// Resetting the buttons here unregisters whatever callback the closed popup had.
		InitPopupWindowButton();
		
		if(PopupWindow != null) {
			PopupWindow.SetActive(false);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	private void InitPopupWindowButton()
	{		
		if (PopupWindowButton.CenterOKButton != null) {
			UnregistUIButton(PopupWindowButton.CenterOKButton);
			PopupWindowButton.CenterOKButton.SetActive(false);
		}
		if (PopupWindowButton.CenterReturnButton != null) {
			UnregistUIButton(PopupWindowButton.CenterReturnButton);
			PopupWindowButton.CenterReturnButton.SetActive(false);
		}
		if (PopupWindowButton.LeftCancelButton != null) {
			UnregistUIButton(PopupWindowButton.LeftCancelButton);
			PopupWindowButton.LeftCancelButton.SetActive(false);
		}
		if (PopupWindowButton.RightOKButton != null) {
			UnregistUIButton(PopupWindowButton.RightOKButton);
			PopupWindowButton.RightOKButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each stage starts an asynchronous SDK call and then yields one frame at a time until its
	/// callback sets the matching end flag: first init, then login with the email and
	/// publish_actions permissions, then a POST to me/feed.
	/// </summary>
	private IEnumerator Facebook_Feed_Message(string message)
	{		
		// Cleared first so that a second post does not skip the waits because of flags left true
		// by an earlier run.
		facebook_init = false;
		facebook_login_end = false;
		facebook_login_success = false;
		facebook_feed_end = false;
		facebook_feed_success = false;
		
		FB.Init (Facebook_OnInitComplete, null);
		
		while (!facebook_init)
		{
			yield return null;
		}
		
		FB.Login("email,publish_actions", Facebook_LoginCallback);
		
		while (!facebook_login_end)
		{
			yield return null;
		}
		
		// A failed or cancelled login ends the coroutine here; the login callback has already
		// shown the matching notice.
		if (!facebook_login_success)
		{
			Debug.Log ("Facebook Login Error.");
			yield break;
		}
		
		
		// The feed post carries the invite message plus fixed link, caption and picture fields.
		WWWForm form = new WWWForm();
		form.AddField("message", message);
		form.AddField("link", "official-game.example/");
		form.AddField("linkCaption", "クロスサマナー");
		form.AddField("picture", "official-game.example/uploads/sites/3/2014/09/ogimg.jpg");

		FB.API ("me/feed", Facebook.HttpMethod.POST, Facebook_FeedCallback, form);
		
		while (!facebook_feed_end)
		{
			yield return null;
		}
		
		if (facebook_feed_success) {
			Debug.Log ("Facebook Success.");
		} else {
			Debug.Log ("Facebook Success Error.");
		}
	}

	private void Facebook_OnInitComplete()
	{
		facebook_init = true;
	}

	private void Facebook_LoginCallback(FBResult result)
	{  
		Debug.Log ("Facebook_LoginCallback");
		// Every branch sets facebook_login_end, which releases the coroutine's wait. An error
		// without a login shows an error notice, and no login without an error is treated as a
		// cancel.
		if(FB.IsLoggedIn) {
			facebook_login_end = true;
			facebook_login_success = true;
			Debug.Log ("Facebook Login Successful!");
		} else {
			if (result.Error != null) {
				facebook_login_end = true;
				facebook_login_success = false;
				Debug.Log ("Facebook Login Error: " + result.Error);
				OpenNoticePopupWindow("エラー", "Facebookへのログインが失敗しました。");
			} else {
				facebook_login_end = true;
				facebook_login_success = false;
				Debug.Log ("Facebook Login Canceled");
				OpenNoticePopupWindow("確認", "Facebookへのログインがキャンセルされました。");
			}
		}
	}
	
	private void Facebook_FeedCallback (FBResult result)
	{
		// The reply text is parsed as JSON only to read an optional cancelled flag; a reply that
		// does not yield a dictionary, or that lacks the key, counts as not cancelled.
		var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
		
		bool cancelled = false;
		if (dict != null && dict.ContainsKey("cancelled")) {
			cancelled = (bool)dict["cancelled"];
		}
		
		facebook_feed_end = true;
		
		// An SDK error takes precedence over the cancelled flag, and a cancel shows no popup; in
		// every case the user is logged out afterwards.
		if (!String.IsNullOrEmpty(result.Error)) {
			facebook_feed_success = false;
			OpenNoticePopupWindow("エラー", "Facebookへの投稿が失敗しました。");
		} else if (cancelled) {
			facebook_feed_success = false;
		} else {
			facebook_feed_success = true;
			OpenNoticePopupWindow("確認", "Facebookへ投稿しました。");
		}
		FB.Logout();
	}

	private string GetReplacedPlaceholderInviteMessage()
	{
		// %invite_id% %random_value% を置換する
		inviteDataModel = Singleton<DataBase>.Instance.GetModel<InviteDataModel> ();
		// Fills %invite_id% with the stored ID and %random_value% with Path.GetRandomFileName
		// minus its dot; for example, an 8.3 name such as abcdefgh.xyz becomes the 11 characters
		// abcdefghxyz, a fresh token on each call.
		string message = inviteDataModel.inviteConfig.message.Replace ("%invite_id%", inviteDataModel.inviteId);
		message = message.Replace ("%random_value%", System.IO.Path.GetRandomFileName().Replace(".", string.Empty));
		return message;
	}
}
