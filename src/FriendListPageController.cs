/*
 * Runs a friend list page. Each enable clears the old rows, reads FriendListModel from DataBase,
 * updates the request bubble and the friend count, and clones just enough rows from FriendInfoBase
 * to fill the scroll view. UIWrapContent then reuses those rows through onInitializeScrollItem.
 * Every cloned row hooks its unfriend callback and its SwitchContainer into this controller, so
 * the status/skill toggle reaches all live rows. Removing a friend goes from the confirm window to
 * a remove_friend request, then to OnReceiveFriendActionResult, which stores the returned list and
 * rebuilds. Popups and page switches also change the camera's eventReceiverMask and the footer
 * layer.
 */
using System;
using Consts;
using UnityEngine;

public class FriendListPageController : UIControllerBase {
	public GameObject FriendInfoBase;

	public GameObject FriendSearchButton;
	public GameObject FriendNoticeButton;
	public UILabel LabelFriendNoticeBubble;

	public GameObject SortButton;

	public GameObject ConfirmWindow;
	public GameObject OKButton;
	public GameObject CancelButton;
	public GameObject OptionPopup;
	public GameObject InfoPopup;
	public UILabel InfoHint;
	public UILabel FriendNumLabel;
	public GameObject FinishInfoButton;

	public Camera NGUICamera;

	public UIGrid Grid;
	public GameObject UIGrid;

	public GameObject ScrollPanel;
	public UIPanel scrollPanel;
	public GameObject NonFriendLabel;

	private GameObject			selectedFriend;

	private FriendDataModel[]   friendList;

	public GameObject SwitchStatusBtn;
	public GameObject SwitchSkillBtn;

	/// <summary>
	/// Multicast of every created row's SwitchContainer; refreshList clears it before cloning new
	/// rows so handlers of destroyed rows are dropped.
	/// </summary>
	private event Action<string> GoSwitchContainer;

	private UnitSortPageController unitSortController;

	private void Awake() {
		RegistUIButton(FriendSearchButton,        "OnFriendSearchButtonClicked");
		RegistUIButton(FriendNoticeButton,        "OnFriendNoticeButtonClicked");
		RegistUIButton(OKButton,                  "OnOKButtonClicked");
		RegistUIButton(CancelButton,              "OnCancelButtonClicked");
		RegistUIButton(FinishInfoButton,          "OnFinishInfoButtonClicked");
		RegistUIButton(SortButton,				  "OnSortButtonClicked");
		RegistUIButton(SwitchStatusBtn,           "OnSwitchStatusBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
		RegistUIButton(SwitchSkillBtn,            "OnSwitchSkillBtnClicked", UIButtonMessage.Trigger.OnClick, 0f);
		// The status button starts hidden, so the skill switch is the one first offered.
		SwitchStatusBtn.SetActive(false);
	}

	private void OnEnable() {
		// Without the row template nothing can be built, so enabling does nothing.
		if (FriendInfoBase == null)
			return;

		ConfirmWindow.SetActive(false);
		refreshList ();
		SetAtlasTexture ();
	}

	private void refreshList(){
		Grid.Reposition ();
		Grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

		// FriendInfoBase is kept as the template. Other children are deactivated first because
		// Destroy only takes effect at the end of the frame.
		foreach (Transform item in Grid.gameObject.transform) {
			if (item.gameObject != FriendInfoBase) {
				item.gameObject.SetActive (false);
				Destroy (item.gameObject);
			}
		}
		FriendListModel friendListModel = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
		friendList = friendListModel.friendList;
		if (friendListModel.friendApplyCount == 0){
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
		}else{
			LabelFriendNoticeBubble.text = friendListModel.friendApplyCount.ToString();
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
		}
		setFriendNumLabel ();

		// An empty list shows the placeholder label and stops before any wrap setup.
		if (friendList.Length <= 0){
			NonFriendLabel.SetActive(true);
			return;
		} else {
			NonFriendLabel.SetActive(false);
		}

		UIWrapContent wrapContent = this.UIGrid.GetComponent<UIWrapContent>();
		// Rows that fit the clip height plus one spare, e.g. clip height 600 and cell height 140
		// give ceil(4.29)+1 = 6 rows.
		wrapContent.maxVisibleCount = (int)Math.Ceiling(this.scrollPanel.clipRange.w / Grid.cellHeight) + 1;
		
		int instance_num = wrapContent.maxVisibleCount;
		
		// The wrap range is the model's visible length, not friendList.Length, because hidden
		// entries are skipped below.
		wrapContent.maxCount = friendListModel.FriendListVisibleLength;
		wrapContent.onInitializeItem = this.onInitializeScrollItem;
		this.GoSwitchContainer = null;
		
		int j = 0;
		foreach (FriendDataModel item in this.friendList) {
			if (j >= instance_num)
				break;
			// Rows are built only for entries with a nonzero uid, not disabled and with a visible
			// leader; the count label omits the last test.
			if (item.userData.uid == (int) 0)
				continue;
			if (item.isDisable == true)
				continue;
			if (item.leaderUnitData.isVisible == false)
				continue;
			
			GameObject slot = CreateScrollItem ();
			// j counts only built rows, so row j shows the j-th visible entry from the model.
			onInitializeScrollItem(slot, -1, j);
			++j;
		}

		Grid.Reposition();
		wrapContent.Restart ();

		// Restart runs again one frame later, once the destroyed children are really gone from the
		// grid.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		                                    {
													wrapContent.Restart();
										});

	}

	public GameObject CreateScrollItem() {
		// Clones the template as a child of the grid; the row subscribes to this controller before
		// it is activated.
		GameObject obj = NGUITools.AddChild (this.Grid.gameObject, this.FriendInfoBase);
		FriendListBaseController controller = obj.GetComponent< FriendListBaseController >();
		controller.onFriendCancelCb += this.onUnFriendButtonClicked;
		controller.isShowTexture    = true;
		this.GoSwitchContainer      += controller.SwitchContainer;
		obj.SetActive(true);
		
		return obj;
	}

	public void OnFriendSearchButtonClicked(){
		if (NGUICamera != null){
			// No layer receives input while the search popup loads additively.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		FriendSearchPopupPageController.PrePageName = "friend_list_page";
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_search_popup_page",PageSwitchManager.Effect.None,PageSwitchManager.LoadType.Additional, new FriendSearchPagePretask(), null);
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	public void OnFriendNoticeButtonClicked(){
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_notice_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new FriendNoticePagePretask(), null);
	}

	private void onUnFriendButtonClicked(GameObject sender) {
		if (ConfirmWindow != null) {
			ConfirmWindow.SetActive (true);
			// The chosen row is kept only when a confirm window exists; OnOKButtonClicked reads
			// it.
			selectedFriend = sender;
		}
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// Opens the same confirm window but leaves selectedFriend as it was.
	/// </summary>
	public void OnReleaseButtonClicked() {
		if (ConfirmWindow != null) {
			ConfirmWindow.SetActive (true);
		}
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	public void OnCancelButtonClicked() {
		if (ConfirmWindow != null) {
			ConfirmWindow.SetActive (false);
		}
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	public void OnOKButtonClicked() {
		if (ConfirmWindow != null) {
			// Row colliders are turned off so no row can be tapped while the request is pending;
			// the rebuild replaces these rows.
			disableAllListElements();
			ConfirmWindow.SetActive (false);
			if (Grid != null && selectedFriend != null) {
				FriendListBaseController controller = selectedFriend.GetComponent< FriendListBaseController >();
				int unit_uid = 0;
				if (controller != null) {
					unit_uid = controller.FriendData.userData.uid;
				}
				// The request is sent only when the row resolves to a positive uid; otherwise the
				// dialog closes and the rows are rebuilt.
				if (unit_uid > 0) {
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
					
					// The response goes to OnReceiveFriendActionResult, which rebuilds the list.
					MsgPackDataAPI connection = MsgPackDataAPI.CreateConnection<FriendListRes>(string.Format("/friend/remove_friend?friend_uid={0}", unit_uid), OnReceiveFriendActionResult);
					Singleton<BasicConnectionUtility>.Instance.StartConnection(connection);
				} else {
					refreshList();
				}
			} else {
				refreshList();
			}
		}
		// The Default mask and footer layer are set after every branch, including when there is no
		// ConfirmWindow.
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	public void OnFinishInfoButtonClicked() {
		CloseInfoPopupWindow ();
	}

	public void OnReceiveFriendActionResult(FriendListRes res) {
		if (res.header.IsSuccess()) {
			// On success the server's list replaces the model before OnEnable rebuilds. On failure
			// the old model is redrawn and the error text is shown.
			Singleton<DataBase>.Instance.GetModel<FriendListModel>().friendList = res.friendList;
			OnEnable();
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
			refreshList();
			ShowInfoPopupWindow(res.header.errorMessage);
		}
	}

	private void ShowInfoPopupWindow(string message) {
		// All three windows must exist; InfoHint itself is not checked.
		if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null) {
			ConfirmWindow.SetActive (true);
			OptionPopup.SetActive(false);
			InfoPopup.SetActive(true);
			InfoHint.text = message;
			if (NGUICamera != null){
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
		}
	}

	private void CloseInfoPopupWindow() {
		if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null) {
			ConfirmWindow.SetActive (false);
			OptionPopup.SetActive(true);
			InfoPopup.SetActive(false);
			if (NGUICamera != null){
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		}
	}

	private void setFriendNumLabel() {
		if (this.friendList == null)
			return;
        // E.g. 12 entries, two with uid 0 and one disabled, show "9/" plus the user's maxFriend.
        int friendCount = 0;
		foreach (FriendDataModel item in this.friendList) {
			if (item.userData.uid == (int) 0)
				continue;
			if (item.isDisable == true)
				continue;
			
			friendCount++;
		}
		UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// Without a user model the label keeps its previous text.
		if (userModel != null) {
			this.FriendNumLabel.text = friendCount + "/" + userModel.maxFriend;
		}
	}

	public void OnSortButtonClicked() {
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		UnitSortIndicatorModel indicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        // A missing indicator model is created. Its flag is set to false and it is stored back
        // before the sort page opens.
        if(indicatorModel == null) {
            indicatorModel = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        }
        indicatorModel.unitSortIndicator = false;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(indicatorModel);
			
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new UnitSortPageAtlasDLPrerask(), null);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// param must be an int[] with at least two values, or the cast or index throws. After sorting,
	/// OnEnable rebuilds the rows in the new order.
	/// </summary>
	public void ExecuteFriendSortMessage(System.Object param) {
		int[] paramList = (int[])param;
		UIFriendSortUtility.SortFriends(paramList[0], paramList[1]);
		OnEnable();
	}
		
	private void OnSwitchStatusBtnClicked() {
		// The two buttons swap, so only the other mode is offered; every live row receives
		// "status".
		SwitchStatusBtn.SetActive(false);
		SwitchSkillBtn.SetActive(true);
		if (GoSwitchContainer != null) {
			GoSwitchContainer("status");
		}
	}

	private void OnSwitchSkillBtnClicked() {
		// Mirror of the status switch; every live row receives "skill".
		SwitchSkillBtn.SetActive(false);
		SwitchStatusBtn.SetActive(true);
		if (GoSwitchContainer != null) {
			GoSwitchContainer("skill");
		}
	}

	/// <summary>
	/// index is not used; nextIndex chooses which visible friend entry the reused row shows.
	/// </summary>
	private void onInitializeScrollItem(GameObject go, int index, int nextIndex) {
		FriendListModel model = Singleton<DataBase>.Instance.GetModel<FriendListModel>();
		if (model == null || go == null) {
			return;
		}
		
		FriendListBaseController controller = go.GetComponent<FriendListBaseController>();
		if (controller != null) {
			controller.FriendData = model.GetVisibleItem(nextIndex, FriendListModel.eFriendType.FRIEND_TYPE);
			controller.Init();
		}

	}

	private void disableAllListElements() {
		// Only active colliders are returned, so rows already hidden keep their own state.
		Collider[] boxCollider = this.Grid.GetComponentsInChildren<Collider>();
		
		foreach (Collider col in boxCollider) {
			col.enabled = false;
		}
	}
}
