/*
 * Shows one event's mission history. On enable it reads the event and list models from the shared
 * DataBase, fills the title, deadline and difficulty labels, clones one MissionBase row per
 * mission into the grid and shows the first completion reward. Tapping a row opens a detail popup.
 * A row's get button or the all-receive button sends a receive request, and the reply is shown in
 * the same popup. While the popup is up, the camera accepts input only from the popup layer; the
 * OK, popup-return and network-error-return handlers restore it. After an OK that follows a
 * level-up, the history is fetched again and the page rebuilt.
 */
using UnityEngine;
using System.Collections;

public class MissionHistoryDetailPageController : UIControllerBase
{
	public UICamera NGUICamera;
	public UITexture BG;
	public GameObject ReturnButton;
	public GameObject AllReceiveButton;
	public UIGradientLabel AllReceiveButtonLabel;
	public UILabel EventTitleLabel;
	public GameObject Mahoujin;
	public GameObject LevelUp;

	public GameObject Limit;
	public UILabel LimitLabel;
	/// <summary>
	/// Marquee speed in units per second; TextMarquee multiplies it by Time.deltaTime, so the
	/// scroll rate does not depend on frame rate.
	/// </summary>
	public float speed;
	private Vector3 labelStartPosition;
	private int labelEndPosition;
	/// <summary>
	/// Start and end x of the marquee are these reference values pushed outward by how far
	/// Screen.width exceeds 704. For example, at width 1024 the start is 480+320=800 and the end is
	/// -1550-320=-1870.
	/// </summary>
	private const int LabelStartPositionRef = 480;
	private const int LabelEndPositionRef = -1550;
	private const int WidhtReference = 704;
	
	public UILabel DifficultyNumLabel;
	public UILabel ReceiptLimitLabel;
	
	/// <summary>
	/// Set at the end of Init and cleared in OnDisable, so each time the page is enabled again it
	/// is rebuilt exactly once.
	/// </summary>
	private bool _init = false;
	private bool isEvent = true;
	private NetUIErrorController netUIErrController;
	
	private MissionInfoModel missionInfoModel;
	private MissionListModel missionListModel;
	/// <summary>
	/// Holds the last successful receive reply; OnOkButtonClicked reads its isLevelUp flag and
	/// clears it after playing the effect.
	/// </summary>
	private MissionRewardReceiveModel MissionRewardReceive;
	
	[System.Serializable]
	public class MissionListEventDetailHistoryContents
	{
		public GameObject Contents;
		public GameObject MissionBase;
		public GameObject ScrollBar;
		public GameObject Grid;
	}
	public MissionListEventDetailHistoryContents MissionListEventDetailHistory;
	
	[System.Serializable]
	public class CompleteRewardContents
	{
		public GameObject Contents;
		public GameObject Conditions;
		public GameObject itemIcon;
		public UILabel TitleLabel;
		public UILabel ItemNameLabel;
		public UILabel ItemNumLabel;
		public UILabel RewardGetLabel;
	}
	public CompleteRewardContents CompleteReward;
	
	[System.Serializable]
	public class PopupWindowContents
	{
		public GameObject Contents;
		public GameObject OkButton;
		public GameObject ReturnButton;
		public GameObject PresentBoxButton;
		public UILabel Title;
		public UILabel ExplainLabel;
	}
	public PopupWindowContents PopupWindow;
	
	/// <summary>
	/// Binds each button to a handler by method name, skipping any reference left unassigned in the
	/// scene.
	/// </summary>
	private void Awake() {
		
		if(ReturnButton != null) {
			RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(AllReceiveButton != null) {
			RegistUIButton(AllReceiveButton, "OnAllReceiveButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(PopupWindow.OkButton != null) {
			RegistUIButton(PopupWindow.OkButton, "OnOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(PopupWindow.ReturnButton != null) {
			RegistUIButton(PopupWindow.ReturnButton, "OnPopupReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(PopupWindow.PresentBoxButton != null) {
			RegistUIButton(PopupWindow.PresentBoxButton, "OnPopupPresentBoxButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}
	
	private void Start ()
	{
		
	}
	
	/// <summary>
	/// Because OnDisable resets _init, re-enabling the page always rebuilds it from the current
	/// DataBase models.
	/// </summary>
	private void OnEnable() {
		if(_init == false) {
			Init();
		}
	}
	
	private void OnDisable()
	{
		_init = false;
	}
	
	private void Update() {
		TextMarquee();
	}
	
	/// <summary>
	/// The models must be fetched before MissionEventDetailListCreate, which reads
	/// missionInfoModel. Init is also called again after an all-receive and after the level-up
	/// refresh, so the list always reflects what is stored in DataBase.
	/// </summary>
	void Init() {
		SetAtlasTexture();
		
		TextureModel textureModel;
		textureModel = TextureListModel.GetTextureModel("background", "bg_presentbox.png");
		if (textureModel != null)
		{
			BG.mainTexture = textureModel.Texture;
		}
		
		missionInfoModel = Singleton<DataBase>.Instance.GetModel<MissionInfoModel>();
		missionListModel = Singleton<DataBase>.Instance.GetModel<MissionListModel>();
		//受け取り上限数データ取得
		if(missionListModel.isPresentBoxMaxLimit) {
			// The scrolling limit notice is positioned only when the list model reports that the
			// present box limit has been reached.
			PresentBoxMaxText();
		}
		
		EventTitleLabel.text = missionInfoModel.eventName;
		ReceiptLimitLabel.text = missionInfoModel.dispDate;
		DifficultyNumLabel.text = string.Format("{0}", missionInfoModel.missionLevel);
		
		MissionEventDetailListCreate();
		
		setCallBackWhenNetUIErrorClosed();
		
		_init = true;
	}
	
	
	
	//Eventのデータの場合
	public void MissionEventDetailListCreate() {
		// Destroy only takes effect at the end of the frame, so DetachChildren is needed right
		// after it. It empties the grid at once, so old rows are not laid out next to the new
		// ones.
		foreach (Transform item in MissionListEventDetailHistory.Grid.transform) {
			Destroy(item.gameObject);
		}
		MissionListEventDetailHistory.Grid.transform.DetachChildren();
		createCompleteRewradContents();
		
		if(missionInfoModel.missionDataList.Length > 0) {
			MissionDataModel[] missionDataModel = missionInfoModel.missionDataList;

			foreach (MissionDataModel mission in missionDataModel) {
				// Each row is a clone of the MissionBase template. Its get-button and row-click
				// events call back into this controller.
				GameObject _missionBase= NGUITools.AddChild(MissionListEventDetailHistory.Grid,MissionListEventDetailHistory.MissionBase);
				MissionBaseController missionBaseController = _missionBase.GetComponent<MissionBaseController>();
				//ボタンタップ時の挙動を登録
				missionBaseController.onGetButtonClicked += this.OnEventItemGetClicked;
				missionBaseController.onMissionBaseClicked += this.OnMissionDetailClicked;
				// OnMissionDetailClicked later compares this row level against the mission's own
				// level to decide whether the mission is still locked.
				missionBaseController.CurrentLevel = missionInfoModel.missionLevel;
				missionBaseController.Init(mission);
			}
			
			//魔法陣OFF
			Mahoujin.SetActive(false);
		} else {
			//魔方陣ON
			Mahoujin.SetActive(true);
		}
		
		//データの並び順を再設定
		if(MissionListEventDetailHistory.Grid != null && MissionListEventDetailHistory.Grid.GetComponent<UIGrid>() != null) {
			MissionListEventDetailHistory.Grid.GetComponent<UIGrid>().repositionNow = true;
		}
		
		// The scrollbar appears only when there are at least four missions; with three missions it
		// stays hidden.
		if(missionInfoModel.missionDataList.Length >= 4) {
			//スクロールバー表示
			MissionListEventDetailHistory.ScrollBar.SetActive(true);
		} else {
			//非表示
			MissionListEventDetailHistory.ScrollBar.SetActive(false);
		}
		
		// Set here as well, so calling this method directly also marks the page as initialized.
		_init = true;
	}
	
	/// <summary>
	/// Fills the completion-reward panel from the first reward in compRewardList. The panel is
	/// hidden when the model is null or the list is empty.
	/// </summary>
	private void createCompleteRewradContents() {
		if(missionInfoModel != null && missionInfoModel.compRewardList.Length > 0) {
			MissionRewardModel rewardModel = missionInfoModel.compRewardList[0];
			
			CompleteReward.ItemNameLabel.text = rewardModel.itemName;
			// The label's current text is used as the format pattern, and its {0} placeholder
			// receives the reward count.
			CompleteReward.ItemNumLabel.text = string.Format(CompleteReward.ItemNumLabel.text, rewardModel.num.ToString());
			ItemIconController itemIcon = CompleteReward.itemIcon.GetComponent<ItemIconController>();
			// Only the first complete reward is shown.
			itemIcon.CategoryId = rewardModel.rewardType;
			itemIcon.ObjectId = rewardModel.dataId;
			itemIcon.CardImg = rewardModel.img;
			
			itemIcon.Init();
			
			if(CompleteReward.Contents.activeSelf == false) {
				CompleteReward.Contents.SetActive(true);
			}
		} else {
			CompleteReward.Contents.SetActive(false);
		}
	}

	
	
	
	//戻るボタンを押された時
	void OnReturnButtonClicked() {
		//ページ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage("mission_history_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, new MissionHistoryPagePretask(),null);
	}
	
	/// <summary>
	/// Opens the popup with only the OK button. If the row's CurrentLevel is below the mission's
	/// level (say 2 against 3), it shows a locked message with the first reward. Otherwise it shows
	/// the description with the three &lt;br&gt; spellings turned into newlines. When the
	/// description is empty, ExplainLabel keeps whatever text it had before.
	/// </summary>
	public void OnMissionDetailClicked(GameObject sender) {
		MissionBaseController missionBaseController = sender.GetComponent<MissionBaseController>();
		MissionDataModel MissionData = missionBaseController.Model;
		
		PopupWindow.Contents.SetActive(true);
		PopupWindow.OkButton.SetActive(true);
		PopupWindow.PresentBoxButton.SetActive(false);
		PopupWindow.ReturnButton.SetActive(false);
		
		PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);

		//現在のレベルよりやってるミッションのレベルの方が高い場合
		if(missionBaseController.CurrentLevel < MissionData.missionMst.missionLevel) {
			PopupWindow.ExplainLabel.text = string.Format("[9f0101]難易度{0}を全てクリアすると解放されるよ！[-]このミッションでは\n{1}×{2}をプレゼント!!",missionBaseController.CurrentLevel, MissionData.rewardList[0].itemName, MissionData.rewardList[0].num);
		} else {
			string desc = MissionData.missionMst.missionName;
			if(!string.IsNullOrEmpty(MissionData.missionMst.description)) {
				desc = MissionData.missionMst.description;
				//br置き換え
				desc = desc.Replace("<br>",System.Environment.NewLine).Replace("<br/>",System.Environment.NewLine).Replace("<br />",System.Environment.NewLine);
				PopupWindow.ExplainLabel.text = desc;
			}
		}
		
		// Limits camera input to the popup layer so the rows behind it cannot be tapped, and moves
		// the footer to the default layer; OnOkButtonClicked undoes both.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	
	/// <summary>
	/// Requests the reward for one mission, sending event_id and mission_id in the query. Input is
	/// moved to the popup layer before the connection starts.
	/// </summary>
	public void OnEventItemGetClicked(GameObject sender) {
		MissionBaseController missionBaseController = sender.GetComponent<MissionBaseController>();
		MissionDataModel MissionData = missionBaseController.Model;
		
		int eventId = MissionData.missionMst.eventId;
		int missionId = MissionData.missionMst.missionId;
		
		MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/receive_event_reward?event_id="+eventId+"&mission_id="+missionId,
		delegate(MissionDataRes res) {
			// Registers the restore handler on the shared error controller again before handling
			// the reply, so closing a network error gives input back to the page.
			setCallBackWhenNetUIErrorClosed();
			
			if(res.header.IsSuccess()) {
			    	//入手報酬を取得
			    	MissionRewardReceive = res.rewardReceiveData;
			    	
			    	//達成ウィンドウ
			    	PopupWindow.Contents.SetActive(true);
			    	PopupWindow.OkButton.SetActive(true);
					PopupWindow.PresentBoxButton.SetActive(false);
					PopupWindow.ReturnButton.SetActive(false);
			    	
			    	PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);
					// Only the first received reward is named in the message.
					PopupWindow.ExplainLabel.text = string.Format("ミッションLv{0}のクリア報酬として\n{1}×{2}をプレゼント！",MissionData.missionMst.missionLevel,MissionRewardReceive.missionRewardReceivedList[0].itemName, MissionRewardReceive.missionRewardReceivedList[0].num);
					
					// Removes the claimed row. OnOkButtonClicked then repositions the grid to
					// close the gap.
					Destroy(sender);
				} else if (res.header.status == 101){
					PopupWindow.Contents.SetActive(true);
					PopupWindow.OkButton.SetActive(false);
					PopupWindow.PresentBoxButton.SetActive(true);
					PopupWindow.ReturnButton.SetActive(true);
	
					PopupWindow.Title.text = string.Format("受け取りエラー");
					PopupWindow.ExplainLabel.text = res.header.errorMessage;
				}
		} );
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(connection,null);
	}
	
	//一括受け取りボタン
	public void OnAllReceiveButtonClicked() {
		int eventId = missionInfoModel.eventId;
		
		MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/receive_event_reward?event_id="+eventId,
		delegate(MissionDataRes res) {
			setCallBackWhenNetUIErrorClosed();
			
			
			if(res.header.IsSuccess()) {
					MissionRewardReceive = res.rewardReceiveData;
					
			    	//各達成ウィンドウ
			    	PopupWindow.Contents.SetActive(true);
			    	PopupWindow.OkButton.SetActive(true);
					PopupWindow.PresentBoxButton.SetActive(false);
					PopupWindow.ReturnButton.SetActive(false);
			    	
			    	PopupWindow.Title.text = string.Format("一括受け取り");
			    	
			    	string text = string.Empty;
					// When isComplete is set, the message also mentions the completion reward.
					if(MissionRewardReceive.isComplete) {
						text = "各ミッション報酬と\nコンプリート報酬を\nプレゼントボックスに付与しました。";
					} else {
						text = string.Format("達成報酬を一括で\nプレゼントボックスに付与しました。",MissionRewardReceive.missionRewardReceivedList[0].itemName, MissionRewardReceive.missionRewardReceivedList[0].num);
						//一括受け取りで１のもの全て２にする
						if(MissionRewardReceive.isLumpGet) {
							MissionDataModel[] missionList = missionInfoModel.missionDataList;
							if(missionList != null) {
								foreach(MissionDataModel model in missionList) {
									if(model.condition.status == 1) {
										model.condition.status = 2;
									}
								}
								//データベースをセットしなおす
								missionInfoModel.missionDataList = missionList;
								Singleton<DataBase>.Instance.SetModel<MissionInfoModel>(missionInfoModel);
								//表示をし直す
								Init();
							}
						}
					}

					PopupWindow.ExplainLabel.text = text;
					
				} else if (res.header.status == 101){
					PopupWindow.Contents.SetActive(true);
					PopupWindow.OkButton.SetActive(false);
					PopupWindow.PresentBoxButton.SetActive(true);
					PopupWindow.ReturnButton.SetActive(true);
	
					PopupWindow.Title.text = string.Format("受け取りエラー");
					PopupWindow.ExplainLabel.text = res.header.errorMessage;
				}
		} );
		
		// Unlike the single-row claim, the connection here starts before the input mask is
		// changed.
		Singleton<BasicConnectionUtility>.Instance.StartConnection(connection);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	/// <summary>
	/// Looks up the NetUIErrorController on PageSwitchManager's ErrorUI the first time and caches
	/// it. Its return callback puts input back on the default layer and the footer back on its own
	/// layer.
	/// </summary>
	private void setCallBackWhenNetUIErrorClosed() {
		if(netUIErrController == null) { netUIErrController = Singleton<PageSwitchManager>.Instance.ErrorUI.GetComponent<NetUIErrorController>(); }
		netUIErrController.SetOnReturn(
			delegate {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		});
	}
	
	
	
	/// <summary>
	/// Closes the popup and repositions the grid if the list is visible. When the last reply
	/// reported a level-up, it plays the LevelUp effect and fetches /mission/history. On success it
	/// stores the new list, stores the entry matching this event and rebuilds the page. On failure
	/// it goes back to the history page.
	/// </summary>
	void OnOkButtonClicked() {
		PopupWindow.Contents.SetActive(false);
		//並びなおし
		if(MissionListEventDetailHistory.Grid != null && MissionListEventDetailHistory.Contents.activeSelf) {
			MissionListEventDetailHistory.Grid.GetComponent<UIGrid>().repositionNow = true;
		}
		
		//レベルアップ演出
		if(MissionRewardReceive != null && MissionRewardReceive.isLevelUp) {
			LevelUp.SetActive(true);
			
			MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/history",
			delegate(MissionDataRes res) {
			    if(res.header.IsSuccess()) {
					Singleton<DataBase>.Instance.SetModel<MissionListModel>(res.historyData);
					foreach( MissionInfoModel missionInfo in res.historyData.eventMission) {
						if(missionInfo.eventId == missionInfoModel.eventId) {
							Singleton<DataBase>.Instance.SetModel<MissionInfoModel>(missionInfo);
							break;
						}
					}
					Init();
			    } else {
			    	Singleton<PageSwitchManager>.Instance.SwitchPage("mission_history_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new MissionHistoryPagePretask(),null);
			    }
			} );
			Singleton<BasicConnectionUtility>.Instance.StartConnection(connection);
			
			// Hides LevelUp once the LVup child's animation has stopped.
			StartCoroutine(LevelUpPlayCheack(LevelUp.transform.FindChild("LVup").animation, delegate {
				LevelUp.SetActive(false);
			}));
			
			// Clearing the flags makes a later OK press skip the level-up branch until another
			// reply sets them.
			MissionRewardReceive.isComplete = false;
			MissionRewardReceive.isLevelUp = false;	
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// Closes the error popup and restores normal input without sending any request.
	/// </summary>
	void OnPopupReturnButtonClicked() {
		PopupWindow.Contents.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// Opens the present box page with the Clean load type, so the player can make room before
	/// claiming again.
	/// </summary>
	void OnPopupPresentBoxButtonClicked() {
		//ページ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask(),null);
	}
	
	/// <summary>
	/// Checks once per frame until the animation stops, then runs the action. If the animation is
	/// not playing at the start, the action runs as soon as the coroutine starts.
	/// </summary>
	IEnumerator LevelUpPlayCheack(Animation anim, System.Action action) {
		while (anim.isPlaying) {
			yield return null;
		}
		action();
		yield break;
	}
	
	/// <summary>
	/// Shows the limit notice and places its label at the start of the marquee. The end x used by
	/// TextMarquee is worked out from the same screen-width offset.
	/// </summary>
	private void PresentBoxMaxText() {
		Limit.SetActive(true);
		this.labelStartPosition = new Vector3(MissionHistoryDetailPageController.LabelStartPositionRef + (Screen.width - MissionHistoryDetailPageController.WidhtReference), 0 , 0);
		LimitLabel.transform.localPosition = labelStartPosition;
		labelEndPosition = MissionHistoryDetailPageController.LabelEndPositionRef - (Screen.width - MissionHistoryDetailPageController.WidhtReference);
	}
	
	/// <summary>
	/// Runs every frame from Update. It moves the label left and jumps it back to the start x once
	/// its local x reaches labelEndPosition. For example, at speed 100 and 60 fps it moves about
	/// 1.67 units per frame.
	/// </summary>
	private void TextMarquee() {
		LimitLabel.transform.Translate(Vector3.left * Time.deltaTime * speed);
		if(LimitLabel.transform.localPosition.x <= labelEndPosition) {
			LimitLabel.transform.localPosition = labelStartPosition;
		}
	}
}
