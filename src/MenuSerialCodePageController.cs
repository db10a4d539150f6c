/*
 * Shows the schedule of serial-code events, lets the player choose an event on an added page,
 * sends the entered code to the server and shows the result in a shared popup. The chosen event
 * comes back through ExecuteSortMessage, which stores its eventId in selectedEventIndex for the
 * submit handler. Each step changes which NGUI layer the camera sends input to: Default while the
 * page is usable, None while a page is loading on top or a request is running, and 2DPOPUP while a
 * popup is open. The footer menu layer is switched along with it.
 */
using UnityEngine;
using System.Collections;

public class MenuSerialCodePageController : UIControllerBase
{
	public Camera NGUICamera;

	public GameObject PopupWindow;

	public UILabel TitleLabel;

	public UILabel BodyLabel;

	public ButtonList PopupWindowButton;
	/// <summary>
	/// A value of -1 means no event has been chosen, and submitting is refused while it is
	/// negative. Once set, it holds the event's eventId, not its position in the
	/// SerialEventDataModel array.
	/// </summary>
	private int selectedEventIndex = -1;

	public GameObject SerialFormPullDown;
	public GameObject SubmitSerialCodeButton;
	public UILabel SerialCodeInput;

	public UISprite SerialContentsBackground;
	public UISprite ScheduleBackground;
	public UILabel ScheduleLabel;

	public GameObject DragContents;

	[System.Serializable]
	public class ButtonList
	{
		public GameObject CenterOKButton;
		public GameObject CenterReturnButton;
		public GameObject LeftCancelButton;
		public GameObject RightOKButton;
	}
	/// <summary>
	/// These values are compared with the server's integer resultCode in showResponce. Null and
	/// InputDataNotEnough have no case there, so the popup opens still showing whatever title and
	/// body text it had before.
	/// </summary>
	public enum SerialState
	{
		Null = 0, // なし
		InputSuccess = 1, // 認証成功
		ExpiredEvent = 2, // シリアルコード期限切れ
		UsedSerial = 3, // シリアルコード使用済み
		InactiveSerial = 4, // シリアル無効化中
		SerialNotFound = 5, // シリアルコードが見つかりません
		RefuseByNumLimit = 6, // シリアル使用上限数ストップ
		SystemError = 7, // システムエラー
		InputDataNotEnough = 8, // 入力データが足りていない
	}
	
	#region UnityFunction

	void Awake()
	{
		if (SerialFormPullDown != null)
			RegistUIButton(SerialFormPullDown, "OnSerialFormPullDownClicked");

		if (SubmitSerialCodeButton != null)
			RegistUIButton(SubmitSerialCodeButton, "OnSubmitSerialCodeButtonClicked");
	}

	protected void OnEnable()
	{
		SetAtlasTexture();

		if (NGUICamera != null)
		{
			// Sends input back to the page's own layer when it is enabled again, for example after
			// a popup or an added page had redirected it.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}

		InitData();
	}

	#endregion

	/// <summary>
	/// Builds the schedule text. The label is reset to a single newline only when events exist, so
	/// an empty or null list leaves the old text in place. Each event adds three lines: its name, a
	/// period line and a blank line. For an event with dispBeginDate 1 and dispEndDate 0, the
	/// period line is "期間: &lt;begin as yyyy/MM/dd HH:mm&gt; 〜 未定".
	/// </summary>
	public void InitData()
	{
		SerialEventDataModel[] data = DataBase.Instance.GetModel<SerialEventDataModel[]>();

		if (data != null && data.Length > 0)
		{
			ScheduleLabel.text = "\n";
		}
		if (data != null)
		{
			for (int i = 0, length = data.Length; i < length; i++)
			{
				// Both dates are parsed even when their display flag is off. A string that
				// Convert.ToDateTime cannot parse throws here, whether or not it would be shown.
				System.DateTime start = System.Convert.ToDateTime(data[i].beginDate);
				System.DateTime end = System.Convert.ToDateTime(data[i].endDate);
				string startDate = data[i].dispBeginDate == 1 ? start.ToString("yyyy/MM/dd HH:mm") : "未定";
				string endDate = data[i].dispEndDate == 1 ? end.ToString("yyyy/MM/dd HH:mm") : "未定";
				string aTime = string.Format("期間: {0} 〜 {1}", startDate, endDate);

				ScheduleLabel.text = string.Format("{0}{1}\n{2}\n\n", ScheduleLabel.text, data[i].eventName, aTime);
			}
		}
		if (data != null && data.Length > 0)
			StartCoroutine("resizeContent");
		return;
	}

	// 行数に応じてスクロール領域を再設定
	IEnumerator resizeContent() {
		yield return new WaitForEndOfFrame();
		SerialContentsBackground.height = ScheduleLabel.height + 310;
		ScheduleBackground.height = ScheduleLabel.height + 49;
	}

	#region UIButtonEventListener

	/// <summary>
	/// Blocks all input on this page, then loads serial_form_page additively on top of it. Input
	/// comes back through ExecuteSortMessage or ExecuteBackMessage.
	/// </summary>
	public void OnSerialFormPullDownClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}
		PageSwitchManager.Instance.SwitchPage(
			"serial_form_page",
			PageSwitchManager.Effect.None,
			PageSwitchManager.LoadType.Additional,
			new SerialFormPageAtlasDLPrerask()
			);
	}

	public void OnSubmitSerialCodeButtonClicked()
	{
		// The placeholder text still being in the input field means no code was typed. This error
		// popup, like an unchosen event, is closed by OnPopupButtonClicked.
		if (selectedEventIndex < 0 || SerialCodeInput.text == "タップして入力")
		{
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask =
					(1 << Config.LAYER_2DPOPUP);
			}

			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

			PopupWindowButton.CenterReturnButton.SetActive(true);
			RegistUIButton(PopupWindowButton.CenterReturnButton, "OnPopupButtonClicked");


			TitleLabel.text = "エラー";
			BodyLabel.text = "コードが入力されておりません";

			PopupWindow.SetActive(true);

			return;
		}

		// Input stays blocked until OnReceiveInputSerialCodeRes restores it, so the submit button
		// cannot be pressed again while the request is running.
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		// シリアルコード記入完了
		InputSerialCodeReq message = new InputSerialCodeReq(selectedEventIndex, SerialCodeInput.text);
		var request = MsgPackDataAPI.CreatePostConnection<InputSerialCodeReq, InputSerialCodeRes>
			("/serial_code/input_serial_code",
			message,
			OnReceiveInputSerialCodeRes);

		BasicConnectionUtility.Instance.StartConnection(request);
	}
	#endregion

	#region 通信

	/// <summary>
	/// Input is restored before the result is checked. On a failed header only a warning is logged
	/// and no popup appears, so the page stays usable.
	/// </summary>
	public void OnReceiveInputSerialCodeRes(InputSerialCodeRes res)
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}

		// showResponce sets the footer back to the Default layer while its popup is open. This
		// call only takes effect on the failure path.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		if (res.header.IsSuccess())
		{
			showResponce (res.inputSerialCodeResult);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	#endregion

	#region ポップアップ

	/// <summary>
	/// All five rejection codes share one message. An unmatched code leaves the labels as they
	/// were, but the popup is still shown.
	/// </summary>
	private void showResponce(InputSerialCodeResultModel res)
	{

		switch (res.resultCode) {
		case (int)SerialState.InputSuccess: // 認証成功
			TitleLabel.text = "認証成功";
			BodyLabel.text = "アイテムをゲットしました！\nアイテムはプレゼントBOXへ送られます";
			break;
		case (int)SerialState.ExpiredEvent: // シリアルコード期限切れ
		case (int)SerialState.UsedSerial: // シリアルコード使用済み
		case (int)SerialState.InactiveSerial: // シリアル無効化中
		case (int)SerialState.SerialNotFound: // シリアルコードが見つかりません
		case (int)SerialState.RefuseByNumLimit: // シリアル使用上限数ストップ
			TitleLabel.text = "エラー";
			BodyLabel.text = "シリアルコードに誤りがあるか\n既に受け取りされています";
			break;
		case (int)SerialState.SystemError: // システムエラー
			TitleLabel.text = "エラー";
			BodyLabel.text = "エラー404";
			break;
		}

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
				(1 << Config.LAYER_2DPOPUP);
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

		PopupWindowButton.CenterReturnButton.SetActive(true);
		RegistUIButton(PopupWindowButton.CenterReturnButton, "OnPopupButtonClicked");

		PopupWindow.SetActive(true);

	}

	/// <summary>
	/// Closes the popup opened by the submit path. It hides the return button and hands input back
	/// to the page and the footer.
	/// </summary>
	public void OnPopupButtonClicked()
	{
		PopupWindowButton.CenterReturnButton.SetActive(false);

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
				(1 << Config.LAYER_DEFAULT);
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		PopupWindow.SetActive(false);
	}

	#endregion

	#region IF

	/// <summary>
	/// Acts as the return callback for serial_form_page. param must be an int[] whose first element
	/// indexes the SerialEventDataModel array.
	/// </summary>
	public void ExecuteSortMessage(System.Object param)
	{
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
				(1 << Config.LAYER_DEFAULT);
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		StartCoroutine("ActualExecuteSortMessage", param);
	}

	/// <summary>
	/// Polls every frame and only continues once the Loading net UI reports that it is active.
	/// After that, the pull-down label and selectedEventIndex are updated.
	/// </summary>
	IEnumerator ActualExecuteSortMessage(System.Object param)
	{
		NetUIController NetUICon = FindObjectOfType(typeof(NetUIController)) as NetUIController;

		while (!NetUICon.IsNetUIActive(NetUIController.NetUIType.Loading_Type))
		{
			yield return new WaitForSeconds(0);
		}
		int[] list = (int[])param;
		SerialEventDataModel[] serialEventDatas = DataBase.Instance.GetModel<SerialEventDataModel[]>();
		SerialFormPullDown.GetComponentInChildren<UILabel>().text = string.Format("{0}", serialEventDatas[list[0]].eventName);
		selectedEventIndex = serialEventDatas[list[0]].eventId;
	}

	#endregion

	#region FOOTERMENU & BACKBUTTONEVENT

	/// <summary>
	/// Restores page and footer input, the same way the event callback does when a page on top
	/// closes.
	/// </summary>
	public void ExecuteBackMessage()
	{
		Debug.Log("ExecuteBackMessage  UnitTopPageController");
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
				(1 << Config.LAYER_DEFAULT);
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	#endregion

	#region ポップアップ

	///<summary>
	///確認用のポップアップ
	///- TitleText：確認ポップアップウィンドウのタイトル
	///- BodyText：確認ポップアップウィンドウの本文
	///- OkButtonCallBackFunction：OKボタンが押されたときに実行したいメソッドの名前です。
	///</summary>
	public void OpenConfirmPopupWindow(string TitleText, string BodyText, string OkButtonCallBackFunction)
	{
		// The OK button is wired to a method named by the caller, and Cancel always goes to
		// ClosePopupWindow. The input layer is looked up by the name "2dPOPUP" rather than through
		// Config.
		if (TitleLabel != null)
		{
			TitleLabel.text = TitleText;
		}
		if (BodyLabel != null)
		{
			BodyLabel.text = BodyText;
		}

		if (PopupWindowButton.LeftCancelButton != null)
		{
			PopupWindowButton.LeftCancelButton.SetActive(true);
			RegistUIButton(PopupWindowButton.LeftCancelButton, "ClosePopupWindow");
		}
		if (PopupWindowButton.RightOKButton != null)
		{
			PopupWindowButton.RightOKButton.SetActive(true);
			RegistUIButton(PopupWindowButton.RightOKButton, OkButtonCallBackFunction);
		}
		if (PopupWindow != null)
		{
			PopupWindow.SetActive(true);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
					(1 << LayerMask.NameToLayer ("2dPOPUP"));
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}


	///<summary>
	///通知用のポップアップ
	///- TitleText：通知ポップアップウィンドウのタイトル
	///- BodyText：通知ポップアップウィンドウの本文
	///</summary>
	public void OpenNoticePopupWindow(string TitleText, string BodyText)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = TitleText;
		}
		if (BodyLabel != null)
		{
			BodyLabel.text = BodyText;
		}

		// Only the centre OK button is shown, and it closes the popup.
		if (PopupWindowButton.CenterOKButton != null)
		{
			PopupWindowButton.CenterOKButton.SetActive(true);
			RegistUIButton(PopupWindowButton.CenterOKButton, "ClosePopupWindow");
		}
		if (PopupWindow != null)
		{
			PopupWindow.SetActive(true);
		}
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
					(1 << LayerMask.NameToLayer ("2dPOPUP"));
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Unregisters and hides all four buttons whichever popup opened them, so this one method
	/// closes both the confirm and the notice variants.
	/// </summary>
	public void ClosePopupWindow()
	{

		if (PopupWindowButton.CenterOKButton != null)
		{
			UnregistUIButton(PopupWindowButton.CenterOKButton);
			PopupWindowButton.CenterOKButton.SetActive(false);
		}
		if (PopupWindowButton.CenterReturnButton != null)
		{
			UnregistUIButton(PopupWindowButton.CenterReturnButton);
			PopupWindowButton.CenterReturnButton.SetActive(false);
		}
		if (PopupWindowButton.LeftCancelButton != null)
		{
			UnregistUIButton(PopupWindowButton.LeftCancelButton);
			PopupWindowButton.LeftCancelButton.SetActive(false);
		}
		if (PopupWindowButton.RightOKButton != null)
		{
			UnregistUIButton(PopupWindowButton.RightOKButton);
			PopupWindowButton.RightOKButton.SetActive(false);
		}

		if (PopupWindow != null)
		{
			PopupWindow.SetActive(false);
		}

		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask =
					(1 << LayerMask.NameToLayer ("Default"));
		}

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	#endregion
}
