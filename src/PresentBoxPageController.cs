/*
 * Shows the present box as a list of rows built from the PresentBoxTopModel cached in the
 * DataBase, drawing 20 rows when the page is enabled and 20 more each time the scroll bar reaches
 * its end. Tapping a row, the receive-all button or the all-except-units button sends a receive
 * request. OnReceiveInfo then shows the result popup and removes the received rows, and
 * OnFinishReceiveFunc refetches the box, refreshes the status labels and tops the list up. The
 * loopcount field holds the next list index to draw and is shared by init, addPresentElement and
 * loopPresentBase, and each row's name encodes its presentDataId so the row can be found again
 * after a receive. While a popup is open the camera's event mask is narrowed to the popup layer,
 * and the OK and return buttons restore the Default layer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UIControllerBaseWithBanners;

public class PresentBoxPageController : UIControllerBase
{
	#region Const
	/// <summary>
	/// Row names are "PBase_" plus this value minus the presentDataId, so id 123 gives
	/// "PBase_99999877"; loopPresentBase, resetLoopcount and refreshData all build or parse this
	/// same form and must change together.
	/// </summary>
	private const double NameMakerConst = 100000000;
	#endregion

	#region PrivateParam
	/// <summary>
	/// True while a page of rows is being appended and for 0.5 seconds afterwards, so scroll events
	/// in that window do not load the same page twice.
	/// </summary>
	private bool _isGettingList = false;
	/// <summary>
	/// Set when a single row is tapped, and cleared only by the OK or warning-return buttons; while
	/// set, scroll paging is off.
	/// </summary>
	private bool _triggeredClick = false;
	private PresentBoxTopModel presentBoxModel;
	/// <summary>
	/// Display name of the tapped present for the result message; null selects the count-based
	/// message used for bulk receives.
	/// </summary>
	private string tempName;
	/// <summary>
	/// True only between a single-row receive request and its response; if that response holds
	/// exactly one unit, no result popup is shown.
	/// </summary>
	private bool oneUnitFlag = false;
	/// <summary>
	/// True only for a receive-all request; it enables the note that some presents could not be
	/// received.
	/// </summary>
	private bool allReceiveFlag = false;
	/// <summary>
	/// Next index into presentList to draw; clear sets it to 0 and resetLoopcount recomputes it
	/// from the rows on screen.
	/// </summary>
	private int loopcount = 0;

	/// <summary>
	/// Looked up before each page load; loopPresentBase hides its loading UI when it finishes, so
	/// this must be set before that call.
	/// </summary>
	private NetUIController NetUICon;

	#endregion

	#region PublicParam
	public GameObject NGUICamera;

	public GameObject PresentBase;
	public GameObject UIGrid;
	public GameObject AllReceiveButton;
	public GameObject AllExceptUnitButton;

	public GameObject DeleteWindow;
	public UILabel DeleteLabel;
	public GameObject DeleteReturnButton;

	public GameObject UnitBase;

	public GameObject BannerButton;
	public GameObject BannerBase;

	public GameObject ReceiveWindow;
	public UILabel ReceiveLabel;
	public GameObject ReceiveOKButton;

	public GameObject WarningWindow;
	public GameObject WarningReturnButton;
	public GameObject ToShopButton;

	#region 右上ステータスバー
	public UILabel SummonStone;
	public UILabel SummonPoint;
	public UILabel MedalNum;
	public UILabel UnitNum;
	public UILabel PresentNum;
	public UIGradientLabel NoPresent;
	public UIScrollBar ListScrollBar;
	#endregion
	#endregion

	#region Function
	#region UnityEvent
	/// <summary>
	/// Buttons are wired by method name, so each string here must match its handler's name exactly.
	/// </summary>
	private void Awake()
	{
		if (AllReceiveButton != null)
			RegistUIButton(AllReceiveButton, "OnAllReceiveButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (AllExceptUnitButton != null)
			RegistUIButton(AllExceptUnitButton, "OnAllExceptUnitButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (ReceiveOKButton != null)
			RegistUIButton(ReceiveOKButton, "OnReceiveOKButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (DeleteReturnButton != null)
			RegistUIButton(DeleteReturnButton, "OnDeleteReturnButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (WarningReturnButton != null)
			RegistUIButton(WarningReturnButton, "OnWarningReturnButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (ToShopButton != null)
			RegistUIButton(ToShopButton, "OnToShopButtonClicked", UIButtonMessage.Trigger.OnClick);

		if (ListScrollBar != null) {
			EventDelegate.Add(ListScrollBar.onChange, OnScrollBarChange);
		}

		// initBanner may replace BannerButton with a new instance, so the banner's registration
		// has to come after it.
		initBanner();

		if (BannerButton != null)
			RegistUIButton(BannerButton, "OnBannerButtonClicked", UIButtonMessage.Trigger.OnClick);
	}
	private void Start()
	{

	}

	/// <summary>
	/// Each enable rebuilds the list from scratch: clear empties the grid and zeroes loopcount,
	/// then init redraws from the cached model.
	/// </summary>
	private void OnEnable()
	{
		SetAtlasTexture();

		clear();
		init();
	}


	private void OnDisable()
	{
	}
	#endregion
	/// <summary>
	/// Finds the banner of type 7, instantiates BannerBase under the top-right anchor panel at a
	/// fixed offset and gives it that banner's texture; with no such banner or no texture it
	/// returns and BannerButton keeps its Inspector value.
	/// </summary>
	private void initBanner()
	{
		// 表示するバナーモデルの取得
		var bannerModel = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>((model) => { 
			return model.type == 7; // TypeがPresent
		});
		if (bannerModel == null) {
			return;
		}

		// 取得したバナーの画像テクスチャの取得
		var tex = TextureListModel.GetTextureModel("banner", bannerModel.img);
		if (tex == null) {
			return;
		}

		// addchild
		var anchorPanel = NGUICamera.transform.FindChild("Anchor_TopRight/Panel").gameObject;
		BannerButton = GameObjectUtility.AddChild(anchorPanel, BannerBase);
		BannerButton.transform.localPosition = new Vector3(-316f, -60f, 0f);
		BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = tex.Texture;
		BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1.0f;

		// バナーのボタンテキスト変更
		this.SetBannerButtonName(BannerButton, bannerModel);
	}

	public GameObject CreateScrollItem()
	{
		// Instantiates one PresentBase row as a child of the grid; loopPresentBase then fills it
		// in, wires it and names it.
		return NGUITools.AddChild(UIGrid, PresentBase);
	}
	public void OnBannerButtonClicked(GameObject sender)
	{
		if(NGUICamera != null) {
			// Masking both input and rendering to LAYER_NONE freezes and blanks this page before
			// it is left.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			NGUICamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
		}

		// senderからバナーのモデル取得
		var bannerModel = this.GetBannerModelFromButton(sender);
		if(bannerModel == null) {
			return;
		}

		// バナーのリンク先をメンバに保存
		string bannerLink = bannerModel.link;
		// Quest links also carry the target quest's area, field, world and quest ids, which are
		// copied into the shared battle selection with IsBanner set.
		if(bannerLink == "quest_selection_page") {
			BattleSelectedModel battle = BattleSelectedModel.Get(); // 戦闘に使うモデル
			battle.areaId = bannerModel.areaId;
			battle.fieldId = bannerModel.fieldId;
			battle.worldId = bannerModel.worldId;
			battle.questId = bannerModel.questId;
			battle.IsBanner = true;
		}
		// プリタスク取得
		ConnectionTask pretask = PretaskUtility.getPagePretask(bannerLink);

		// ページ遷移
		if(pretask != null) {
			// Links that have a pretask load through the page switcher; any other link goes to the
			// base class's summon-page switch.
			Singleton<PageSwitchManager>.Instance.SwitchPage(bannerLink, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
		} else {
			this.SwitchToSummonPage(bannerLink);
		}
	}

	/// <summary>
	/// Loads the next page when the bar reaches value 1, unless a tapped row's receive is pending
	/// or a load started within the last 0.5 seconds.
	/// </summary>
	public void OnScrollBarChange()
	{
		if (!_triggeredClick && !_isGettingList && ListScrollBar.value == 1) {
			addPresentElement();
		}
	}

	/// <summary>
	/// Recomputes loopcount from the rows still on screen, since receives delete rows and change
	/// the list, then appends up to 20 more rows. If loopcount is already past the end of the list,
	/// nothing is drawn and the loading UI is not shown.
	/// </summary>
	private void addPresentElement() 
	{
		_isGettingList = true;

		// リストカウント取得
		resetLoopcount();

		if (loopcount >= 0 && loopcount < presentBoxModel.presentList.Length) {
			NetUICon = FindObjectOfType<NetUIController>();
			NetUICon.LoadingUI.SetActive(true);

			// プレゼント表示
			loopPresentBase(loopcount, 20, presentBoxModel.presentList);		
		}

		// 多重起動防止
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.5f, () =>
		{
			// The guard is released on a timer, not when drawing ends.
			_isGettingList = false;
		});
	}

	/// <summary>
	/// Turns each row name back into its presentDataId by dropping the 6-character "PBase_" prefix
	/// and subtracting the rest from NameMakerConst, and keeps the smallest id found. That id's
	/// index in the current list plus one becomes loopcount; with no rows the index stays -1, so
	/// loopcount becomes 0. Example: rows for ids 500 and 480, with 480 at index 19, give loopcount
	/// 20.
	/// </summary>
	private void resetLoopcount()
	{
		// 最新のdataId取得
		double maxDataId = NameMakerConst;
		foreach (Transform gameObject in UIGrid.transform) {
			string id = gameObject.name.Substring(6);
			double tempmaxDataId = NameMakerConst - Convert.ToDouble(id);
			if(tempmaxDataId < maxDataId) {
				maxDataId = tempmaxDataId;
			}
		}
		// indexをdataIdに変換
		int dataIdToIndex = -1; //配列外
		// If maxDataId still equals NameMakerConst, no row was seen.
		if (maxDataId != NameMakerConst) {
			dataIdToIndex = presentBoxModel.getPresentIndexByDataId((int)maxDataId);
		}

		// loopcount最新化
		loopcount = dataIdToIndex + 1;
	}
	/// <summary>
	/// Receives one tapped present: input is blocked, the cached unit list is dropped when the
	/// present is a unit, and the row's displayed name is kept for the result message.
	/// </summary>
	public void OnPresentClicked(GameObject sender)
	{
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		if (sender != null) {

			_triggeredClick = true;
			var model = sender.GetComponent<PresentBaseController>().model;
			int presentDataId = model.presentDataId;

			if (model.IsUnit()) {
				Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			}

			tempName = sender.GetComponent<PresentBaseController>().Name.text;
			var api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>(
				"/present/receive_select_ids?present_data_ids=" + presentDataId,
				new Action<PresentReceiveRes>(OnReceiveInfo)
			);
			// OnReceiveInfo handles the response, and OnFinishReceiveFunc then refetches the whole
			// box.
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, new Action(OnFinishReceiveFunc));
			oneUnitFlag = true;
			allReceiveFlag = false;
		}
	}

	#region WindowEvent
	/// <summary>
	/// With no rows drawn it only shows the "no presents" popup; otherwise it requests receive_all,
	/// drops the cached unit list if the box holds any unit, and blocks input outside the popup
	/// layer.
	/// </summary>
	public void OnAllReceiveButtonClicked()
	{
		if(UIGrid.transform.childCount == 0) {
			ReceiveWindow.SetActive(true);

			// ウィンドウ出ている間クリック不可
			if(NGUICamera != null) {
				// Only objects on the 2dPOPUP layer receive touches while the popup is up.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

			ReceiveLabel.text = "プレゼントはありません。";
		} else {
			oneUnitFlag = false;
			allReceiveFlag = true;
			tempName = null;
			var api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>(
				"/present/receive_all",
				new Action<PresentReceiveRes>(OnReceiveInfo)
			);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, new Action(OnFinishReceiveFunc));

			if (PresentBoxTopModel.HasUnit()) {
				Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			}

			// ウィンドウ出ている間クリック不可
			if(NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
	}

	/// <summary>
	/// Builds a comma-separated list of every present in the model whose categoryId is not 1,
	/// including presents not yet drawn as rows. Example: ids 10 and 12 give "10,12,", and the
	/// trailing comma is trimmed to "10,12".
	/// </summary>
	public void OnAllExceptUnitButtonClicked()
	{
		// ウィンドウ出ている間クリック不可
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}

		string presentDataIds = string.Empty;
		foreach (PresentDataModel present in presentBoxModel.presentList) {
			if (present.categoryId != 1) {
				presentDataIds += present.presentDataId + ",";
			}
		}

		// A single id plus its comma is at least 2 characters, so this is true exactly when at
		// least one id was added.
		if (presentDataIds.Length > 1) {
			presentDataIds = presentDataIds.Remove (presentDataIds.Length - 1);

			tempName = null;
			allReceiveFlag = false;
			var api = MsgPackDataAPI.CreateConnection<PresentReceiveRes>(
				"/present/receive_select_ids?present_data_ids=" + presentDataIds,
				new Action<PresentReceiveRes>(OnReceiveInfo)
		);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(api, new Action(OnFinishReceiveFunc));
		} else {
			// When the box holds only category-1 presents, only the explanatory popup is shown.
			ReceiveWindow.SetActive(true);
			if(NGUICamera != null) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

			ReceiveLabel.text = "ユニット以外のプレゼントはありません。";

		}
	}

	/// <summary>
	/// Handles every receive response. On success it flags the cached unit list for reload if any
	/// category-1 present came back, stores the received list, and shows the result popup unless a
	/// single tap yielded exactly one unit with a nonzero afterUnitDataId. On failure it logs the
	/// error and shows the warning window. In both cases it then removes the received rows and
	/// clears both request flags.
	/// </summary>
	public void OnReceiveInfo(PresentReceiveRes res)
	{
		if (res.header.IsSuccess()) {
			foreach(PresentReceiveModel receive in res.presentReceive.receivedPresentList) {
				if (receive.categoryId == 1 && Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null) {
					Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
					break;
				}
			}
			Singleton<DataBase>.Instance.SetModel<PresentReceiveListModel>(res.presentReceive);
			// ユニットが出たら、ユニットゲットガチャで表示したい
			if (oneUnitFlag && res.presentReceive.receivedPresentList != null
				&& res.presentReceive.receivedPresentList.Length == 1 
				&& res.presentReceive.receivedPresentList[0].categoryId == 1 
				&&res.presentReceive.receivedPresentList[0].afterUnitDataId != 0) {
			} else {
				ReceiveWindow.SetActive(true);

				// ウィンドウ出ている間クリック不可
				if(NGUICamera != null) {
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
				}
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

				if (tempName == null) {
					// Bulk receives report a count, and a note about the 20-per-request limit is
					// added when 20 or more came back.
					ReceiveLabel.text = "プレゼント" + res.presentReceive.receivedPresentList.Length + "件を受け取りました。";

					if (res.presentReceive.receivedPresentList.Length >= 20) {
						ReceiveLabel.text += System.Environment.NewLine + "プレゼントは一度に" + System.Environment.NewLine + "20件受け取ることができます。";
					}
					if (allReceiveFlag) {
						// The row count here is taken before refreshData removes anything. For
						// example, 20 rows shown with only 15 received, or 8 rows shown with 5
						// received, adds the note that some presents were held back.
						if((UIGrid.transform.childCount >= 20 && res.presentReceive.receivedPresentList.Length < 20)
							|| (UIGrid.transform.childCount < 20 && UIGrid.transform.childCount > res.presentReceive.receivedPresentList.Length)) {
							ReceiveLabel.text += System.Environment.NewLine + "所持枠が上限に達しているため" + System.Environment.NewLine + "一部のプレゼントが受け取れませんでした。";
						}
					}

				} else {
					ReceiveLabel.text = tempName + System.Environment.NewLine + "を受け取りました。";
				}
			}
		} else {
			// ネットワーク通信error
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// なんか警告画面を出したい
			this.ShowWarningWindow();
		}
		// This runs on failure too, using whatever PresentReceiveListModel is already stored in
		// the DataBase.
		refreshData();

		oneUnitFlag = false;
		allReceiveFlag = false;
	}

	/// <summary>
	/// Refetches /present after a receive so the model, counts and remaining rows catch up with the
	/// server.
	/// </summary>
	public void OnFinishReceiveFunc()
	{
		var api = MsgPackDataAPI.CreateConnection<PresentBoxTopRes>(
			"/present",
			new Action<PresentBoxTopRes>(OnReceivePresentBoxInfoAfterReceive)
		);
		Singleton<APIManager>.Instance.StartConnection(api);
	}
	/// <summary>
	/// Dismisses the result popup, turns scroll paging back on, and restores Default-layer input
	/// and the footer layer.
	/// </summary>
	public void OnReceiveOKButtonClicked()
	{
		ReceiveWindow.SetActive(false);
		_triggeredClick = false;
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Shows how many old presents were removed because the box was over capacity, and blocks input
	/// behind the popup.
	/// </summary>
	public void HaveDeletedPresent()
	{
		DeleteWindow.SetActive(true);
		DeleteLabel.text = 
			string.Format("プレゼントボックスの容量を超えていたため、{0}古いアイテムが{1}件削除されました。",
				System.Environment.NewLine,
			              presentBoxModel.presentDeleteInfo.num);
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	public void OnDeleteReturnButtonClicked()
	{
		DeleteWindow.SetActive(false);
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	#endregion

	/// <summary>
	/// Reads the cached PresentBoxTopModel and, if it exists, fills the status labels (each value
	/// wrapped in NGUI color markup), toggles the empty-box label, and shows the deletion notice
	/// when num &gt; 0. After 0.5 seconds it draws the first 20 rows starting at loopcount.
	/// </summary>
	private void init()
	{
		presentBoxModel = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();
		if(presentBoxModel != null) {
			PresentNum.text = "" + presentBoxModel.presentList.Length;

			//微課金者対策
			SummonStone.text = string.Format("[ffd11b]{0}[-]個", presentBoxModel.user.coin);
			MedalNum.text = string.Format("[ffd11b]{0}[-]枚", presentBoxModel.user.medal);
			SummonPoint.text = string.Format("[ffd11b]{0}[-]Sp", presentBoxModel.user.gachaPoint);
			UnitNum.text = string.Format("[ffd11b]{0}[-]/{1}", presentBoxModel.unitCount, presentBoxModel.user.maxUnit);

			if (presentBoxModel.presentList.Length > 0) {
				NoPresent.enabled = false;
			} else {
				NoPresent.enabled = true;
			}
			if(presentBoxModel.presentDeleteInfo.num > 0) {
				HaveDeletedPresent();
			}

			// 直スクロールすると少しの間最上部に上がるから少しおいて呼ぶ
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.5f, () =>
				{
					NetUICon = FindObjectOfType<NetUIController>();
					NetUICon.LoadingUI.SetActive(true);

					loopPresentBase(loopcount, 20, presentBoxModel.presentList);
				}
			);
		}
	}

	/// <summary>
	/// Appends rows from the shared loopcount up to fromIndex + limit, stopping at the end of the
	/// list; callers pass loopcount itself, so fromIndex only fixes where drawing stops. Example:
	/// with loopcount 20 and limit 20, indexes 20 to 39 are drawn. Each row is wired to
	/// OnPresentClicked and named from its presentDataId, then the grid is repositioned and the
	/// loading UI hidden.
	/// </summary>
	private void loopPresentBase(int fromIndex, int limit, PresentDataModel[] presentList)
	{
		while (loopcount < fromIndex + limit) {
			if(loopcount >= presentList.Length) {
				break;
			}
			var basegameObject = CreateScrollItem();
			PresentBaseController basePres = basegameObject.GetComponent<PresentBaseController>();
			basePres.model = presentList[loopcount];
			basePres.Refresh();
			RegistUIButton(basegameObject, "OnPresentClicked", UIButtonMessage.Trigger.OnClick);
			basegameObject.name = "PBase_" + (NameMakerConst - basePres.model.presentDataId);
			loopcount++;
		}
		UIGrid.GetComponent<UIGrid>().repositionNow = true;
		NetUICon.LoadingUI.SetActive(false);
	}

	private void clear()
	{
		loopcount = 0;
		foreach(Transform child in UIGrid.transform) {
			Destroy(child.gameObject);
		}
		// Destroy takes effect only at the end of the frame, so detaching makes childCount 0 right
		// away for init and resetLoopcount.
		UIGrid.transform.DetachChildren();
	}

	/// <summary>
	/// True when unitCount has reached the user's maxUnit; false when no model is loaded.
	/// </summary>
	private bool IsUnitMax()
	{
		if (presentBoxModel != null) {
			return presentBoxModel.unitCount >= presentBoxModel.user.maxUnit;
		}
		return false;
	}

	/// <summary>
	/// Checks only the rows already drawn, not the whole presentList.
	/// </summary>
	private bool HasUnitPresent()
	{
		foreach(Transform child in UIGrid.transform) {
			var controller = child.gameObject.GetComponent<PresentBaseController>();
			if(controller.model.categoryId == 1){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys the row for each present in the stored received list, finding it by the same name
	/// form loopPresentBase gives. After 1 second the grid is repositioned and, when more than one
	/// present was received, scrolled back to the start.
	/// </summary>
	private void refreshData()
	{
		// 更新しない場合は再読み込みしない
		var receiveList = Singleton<DataBase>.Instance.GetModel<PresentReceiveListModel>();
		if(receiveList != null) {
			foreach(PresentReceiveModel receive in receiveList.receivedPresentList) {
				var removeGameObject = UIGrid.transform.FindChild("PBase_" + (NameMakerConst - receive.presentDataId));
				if(removeGameObject != null) {
					Destroy(removeGameObject.gameObject);
				}
				//nullもしくは見つからない場合はここではしない
			}
			
			// 直スクロールすると少しの間最上部に上がるから少しおいて呼ぶ
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, () =>
				{
					UIGrid.GetComponent<UIGrid>().repositionNow = true;
					// 1つめを表示するために0にしている
					if (receiveList.receivedPresentList.Length > 1) {
						ListScrollBar.value = 0;
					}
				}
			);
		}
	}

	/// <summary>
	/// Stores a fetched box on success, then rebuilds the whole list from whatever model the
	/// DataBase holds, even after a failure.
	/// </summary>
	private void OnReceivePresentBoxInfo(PresentBoxTopRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
		} else {
			// ネットワーク通信error
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
		clear();
		init();
	}

	/// <summary>
	/// Updates the model and the labels from the refetched box without clearing any rows, then tops
	/// the list up.
	/// </summary>
	private void OnReceivePresentBoxInfoAfterReceive(PresentBoxTopRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
			presentBoxModel = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();
			PresentNum.text = "" + res.presentIndex.presentList.Length;

			//微課金者対策
			SummonStone.text = string.Format("[ffd11b]{0}[-]個", res.presentIndex.user.coin);
			MedalNum.text = string.Format("[ffd11b]{0}[-]枚", res.presentIndex.user.medal);
			SummonPoint.text = string.Format("[ffd11b]{0}[-]Sp", res.presentIndex.user.gachaPoint);
			UnitNum.text = string.Format("[ffd11b]{0}[-]/{1}", res.presentIndex.unitCount, res.presentIndex.user.maxUnit);

			if (res.presentIndex.presentList.Length > 0) {
				NoPresent.enabled = false;
			} else {
				NoPresent.enabled = true;
			}
			// スクロールバーが見えなくなるくらい残ったら
			if (!_isGettingList && ListScrollBar.value == 0 && ListScrollBar.barSize == 1 || UIGrid.transform.childCount < 7) {
				addPresentElement();
			}
		} else {
			// ネットワーク通信error
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Shows the warning popup and limits touches to the popup layer.
	/// </summary>
	private void ShowWarningWindow() {
		WarningWindow.SetActive(true);

		// ウィンドウ出ている間クリック不可
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Closes the warning, turns scroll paging back on, and restores Default-layer input and the
	/// footer layer.
	/// </summary>
	private void OnWarningReturnButtonClicked()
	{
		WarningWindow.SetActive(false);
		_triggeredClick = false;
		if(NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	/// <summary>
	/// Closes the warning first, so input and the footer are restored before the page switches to
	/// the shop with its pretask.
	/// </summary>
	private void OnToShopButtonClicked()
	{
		this.OnWarningReturnButtonClicked();

		// shopページに
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"shop_top_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new ShopTopPagePretask()
		);
	}
	#endregion
}
