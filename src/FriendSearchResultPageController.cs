/*
 * Shows friend search results in a recycled scroll list and sends friend requests. OnEnable runs
 * on enable and is also called directly after a request succeeds or a sort message arrives. Each
 * run destroys the old rows, filters filteredList, and creates only enough rows to fill the
 * visible area plus one. UIWrapContent then rebinds those rows through onInitializeScrollItem as
 * the list scrolls. A row's request button stores that row in _selectedUser and opens the confirm
 * window; OK sends an apply request for the row's uid, and a successful reply removes that uid
 * from both lists and rebuilds. The UICamera receiver mask and footer layer are switched together
 * to block input outside the open window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// マイフレンド検索ページ
/// </summary>
public class FriendSearchResultPageController : UIControllerBase
{
	/// <summary>
	/// キーワード検索ボタン
	/// </summary>
	public GameObject FriendSearchButton;
	
	/// <summary>
	/// フレンドお知らせボタン
	/// </summary>
	public GameObject FriendNoticeButton;
	
	/// <summary>
	/// フレンド一覧ボタン
	/// </summary>
	public GameObject FriendListButton;

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public GameObject ReturnButton;

	/// <summary>
	/// 並び替えボタン
	/// </summary>
	public GameObject SortButton;

	/// <summary>
	/// フレンドデータ
	/// </summary>
	public GameObject FriendInfoBase;

	/// <summary>
	/// フレンドデータ
	/// </summary>
	public GameObject UserBase;

	public UILabel LabelFriendNoticeBubble;

	/// <summary>
	/// フレンド申請窓
	/// </summary>
	public GameObject ConfirmWindow;

	/// <summary>
	/// はいボタン
	/// </summary>
	public GameObject OKButton;

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	public GameObject CancelButton;

	/// <summary>
	/// フレンド申請窓/選択
	/// </summary>
	public GameObject OptionPopup;
	
	/// <summary>
	/// フレンド申請窓/空き無 or 申請受け付け数オーバー
	/// </summary>
	public GameObject InfoPopup;
	
	/// <summary>
	/// 空きまたは受付制限
	/// </summary>
	public UILabel InfoHint;
	
	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public GameObject FinishInfoButton;

	public UILabel FriendNumLabel;

	/// <summary>
	/// 条件に該当しない
	/// </summary>
	public GameObject NotFoundLabel;
	
	public Camera NGUICamera;

	public UIGrid Grid;

	/// <summary>
	/// This is the row whose request button opened the confirm window. Both OnOKButtonClicked and
	/// OnReceiveFriendActionResult read it, so it must stay set until the server reply arrives.
	/// </summary>
	private GameObject _selectedUser;

	/// <summary>
	/// friendList is the full array held in DataBase; filteredList is what the rows display,
	/// narrowed by sorting and by dropping uid 0 and disabled entries.
	/// </summary>
	FriendDataModel[]friendList;

	FriendDataModel[]filteredList;

	int friendApplyCount;

	/// <summary>
	/// 切り替えボタン：ステータス
	/// </summary>
	public GameObject SwitchStatusBtn;

	/// <summary>
	/// 切り替えボタン：スキル
	/// </summary>
	public GameObject SwitchSkillBtn;

	public GameObject UIGrid;

	public GameObject ScrollPanel;

	public UIPanel scrollPanel;

	public bool isWorking = false;

	public bool sorting = false;

	/// <summary>
	/// This is a multicast status or skill switch for every live row. CreateScrollItem subscribes
	/// each row, and OnEnable unsubscribes it before destroying the row.
	/// </summary>
	private event Action<string> goSwitchContainer;

	
	private void Awake()
	{
		RegistUIButton( FriendSearchButton , "OnFriendSearchButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( FriendNoticeButton , "OnFriendNoticeButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( FriendListButton , "OnFriendListButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( ReturnButton , "OnReturnButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( FinishInfoButton , "OnFinishInfoButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( OKButton , "OnOKButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( CancelButton , "OnCancelButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( SortButton , "OnSortButtonClicked" , UIButtonMessage.Trigger.OnClick );
		RegistUIButton( SwitchStatusBtn , "OnSwitchStatusBtnClicked" , UIButtonMessage.Trigger.OnClick , 0.0f);
		RegistUIButton( SwitchSkillBtn , "OnSwitchSkillBtnClicked" , UIButtonMessage.Trigger.OnClick , 0.0f );

		// 初期表示はstatus
		SwitchStatusBtn.SetActive( false ); 

		// Both fields start out referencing the same DataBase array.
		friendList = filteredList = Singleton<DataBase>.Instance.GetModel<FriendDataModel[]>();
	}
	
	public void OnFriendSearchButtonClicked()
	{
		if( NGUICamera != null ) {
			// Masking the camera to LAYER_NONE stops this page from taking input while the
			// additively loaded popup page opens over it.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE; 
		}
		FriendSearchPopupPageController.PrePageName = "friend_search_result_page";
		// PrePageName is set to this page's name before switching, and the Additional load keeps
		// this page alive beneath the popup.
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_search_popup_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new FriendSearchPagePretask());
		//footermenuの有効化はFriendSearchPageControllerで行っているため、ここでは行わない
	}
	
	public void OnFriendNoticeButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_notice_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean, new FriendNoticePagePretask());
	}
	
	public void OnFriendListButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
	}

	public void OnReturnButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_search_popup_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendSearchPagePretask());

		//footermenuの有効化は遷移先ページで行っており、ここでは行わない(行うとおかしなことになる)
	}

	private void Start()
	{
		// FriendInfoBase is the template row; it stays inactive and is only cloned by
		// CreateScrollItem.
		FriendInfoBase.SetActive (false);
	}
	
    private void OnEnable()
    {	
		// This restores input on the default layer, undoing the LAYER_NONE masks set by the
		// search, sort and OK handlers.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

		// Clearing sorting lets the sort button work again after the sort page returns.
		sorting = false;
	
		// ポップアップ非表示
		ConfirmWindow.SetActive( false );
		NotFoundLabel.SetActive( false );

		UserDataModel userdata = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		if (FriendInfoBase == null || userdata == null) { return; }
		
		Grid.Reposition ();
		Grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition ();
		
		// Every sibling of the template is a row from an earlier build. Each is unsubscribed so
		// goSwitchContainer never calls a destroyed row, and it is deactivated because Destroy
		// only takes effect at the end of the frame.
		foreach (Transform child in FriendInfoBase.transform.parent) {
			if (child.gameObject != FriendInfoBase) {
				FriendSearchResultBaseController oldLine = child.GetComponent<FriendSearchResultBaseController>();
				if (oldLine != null) {
					goSwitchContainer -= new Action<string>(oldLine.SwitchContainer);
				}
				child.gameObject.SetActive (false);
				Destroy (child.gameObject);
			}
		}

		// The count comes from FriendListModel, which OnReceiveFriendActionResult updates after
		// each request.
		friendApplyCount = Singleton<DataBase>.Instance.GetModel<FriendListModel>().friendApplyCount;
		if( friendApplyCount == 0 ) {
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
		}
		else {
			LabelFriendNoticeBubble.text = friendApplyCount.ToString();
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
		}

		// フレンドリスト取得済みで検索結果がない場合は元のフレンドリストを表示する
		FriendDataModel[] tmpModel = Singleton<DataBase>.Instance.GetModel<FriendDataModel[]>();
		
		// This is a reference comparison. Both lists reset only when DataBase holds a different
		// array; otherwise filteredList keeps the order set by ExecuteFriendSortMessage or the
		// removal made by OnReceiveFriendActionResult.
		if (tmpModel != friendList) {
			friendList = filteredList = tmpModel;
		}
		// Entries with uid 0 or marked disabled get no row; they are dropped here so that row k and
		// the wrap content's Restart both show filteredList[k].
		if (filteredList != null) {
			filteredList = Array.FindAll(filteredList, d => d.userData.uid != 0 && !d.isDisable);
		}

		// An empty or missing list shows the not-found label and builds no rows.
		if (filteredList == null || filteredList.Length <= 0) {
			NotFoundLabel.SetActive(true);
			return;
		}
		
		// The count label shows the size of the full friendList, not of the filtered rows.
		FriendNumLabel.text = (friendList==null)? "0" : friendList.Length.ToString();

		UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>() as UIWrapContent;
		// For example, a clip height of 600 and a cell height of 140 give ceil(4.29) = 5, plus 1 =
		// 6 rows; the extra row covers a partly visible row while scrolling.
		wrapContent.maxVisibleCount = (int)Math.Ceiling(scrollPanel.clipRange.w / Grid.cellHeight) + 1;
		int useMax = wrapContent.maxVisibleCount;
		// maxCount is the total number of items the wrap content cycles through, so recycled rows
		// can reach any filteredList index.
		wrapContent.maxCount = filteredList.Length;

		wrapContent.onInitializeItem = onInitializeScrollItem;

		// This creates min(useMax, filteredList.Length) rows; for example, 3 results with useMax 6
		// create 3 rows.
		int j = 0;
		foreach (FriendDataModel data in filteredList) {
			if (j >= useMax) {
				break;
			}

			GameObject obj = CreateScrollItem ();
			// Index -1 is ignored by the handler, and j binds the row to filteredList[j].
			onInitializeScrollItem (obj, -1, j);
			j++;
		}
		
		Grid.Reposition ();
		wrapContent.Restart();
		
		// Restart runs again one frame later, once the rows destroyed above are really gone.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>{ wrapContent.Restart(); });
		SetAtlasTexture ();
    }

	public GameObject CreateScrollItem()
	{
		GameObject instance = NGUITools.AddChild (UIGrid, FriendInfoBase);

		FriendSearchResultBaseController oneLine = instance.GetComponent<FriendSearchResultBaseController>();
		// Each clone routes its request button to OnRequestButtonClicked, and it is unsubscribed
		// from goSwitchContainer again in OnEnable.
		oneLine.OnFriendRequestCb += new FriendSearchResultBaseController.OnFriendRequest(OnRequestButtonClicked);
		oneLine.isShowTexture = true;

		goSwitchContainer += new Action<string>(oneLine.SwitchContainer);

		instance.SetActive (true);

		return instance;
	}

	public void OnRequestButtonClicked( GameObject sender )
	{
		if( ConfirmWindow != null ) {
			ConfirmWindow.SetActive( true );

			if (sender != null) {
				// A null sender keeps whichever row was selected before.
				_selectedUser = sender;
			}
		}		
		if( NGUICamera != null ) {
			// Only the 2dPOPUP layer takes input while the window is open, and the footer is moved
			// to the default layer so it stops receiving too.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}

		// フッターメニューのレイヤ更新(ホームボタンなども押せない状態にするため)
		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );
	}

	public void OnFinishInfoButtonClicked()
	{
		CloseInfoPopupWindow();
	}

	public void OnCancelButtonClicked()
	{	
		if( ConfirmWindow != null ) {
			ConfirmWindow.SetActive( false );
			// Cancelling clears the selection, so OK cannot act on this row later.
			_selectedUser = null;
		}
		if( NGUICamera != null ) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

		// フッターメニューのレイヤ更新
		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_FOOTERMENU );
	}

	public void OnOKButtonClicked()
	{
		if( ConfirmWindow != null ) {
			isWorking = true;
			ConfirmWindow.SetActive( false );

			if( Grid != null ) {				
				FriendSearchResultBaseController userBase = _selectedUser.GetComponent<FriendSearchResultBaseController>();
				int uid = 0;
				 
				if (userBase != null) {
					uid = userBase.FriendData.userData.uid;
				}
				
				// No request is sent when the row has no controller or its uid is 0.
				if (uid > 0) {
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
					
					// The uid is passed as a query parameter, and the reply is handled by
					// OnReceiveFriendActionResult.
					var action = MsgPackDataAPI.CreateConnection<FriendListRes>( "/friend/apply_friend?friend_uid=" + uid , OnReceiveFriendActionResult );
					Singleton<BasicConnectionUtility>.Instance.StartConnection( action, null, PageSwitchManager.Effect.InPageLoading );
					
				}
			}
		}

		if( NGUICamera != null ) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}

		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_FOOTERMENU );
	}
	
	public void OnReceiveFriendActionResult( FriendListRes res )
	{
		if( res.header.IsSuccess() ) {
			
			// The server's applying list and apply count replace the local model, so the bubble in
			// OnEnable shows the new count.
			Singleton<DataBase>.Instance.GetModel<FriendListModel>().applyingFriendList = res.applyingFriendList;
			Singleton<DataBase>.Instance.GetModel<FriendListModel>().friendApplyCount = res.friendApplyCount;

			// 申請したフレンドはリストから外す
			FriendSearchResultBaseController userBase = _selectedUser.GetComponent<FriendSearchResultBaseController>();
			// Storing friendList back into DataBase keeps the reference equal, so the OnEnable
			// call below keeps this trimmed filteredList instead of resetting it.
			friendList = removeUid(friendList, userBase.FriendData.userData.uid);
			filteredList = removeUid(filteredList, userBase.FriendData.userData.uid);
			Singleton<DataBase>.Instance.SetModel<FriendDataModel[]>(friendList);

			if( NGUICamera != null ) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}

			// OnEnable is called directly to rebuild the rows and count while the object stays
			// enabled.
			OnEnable();

		} else {

			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
			// On failure, the server's error message is shown in the info popup and the lists are
			// left unchanged.
			ShowInfoPopupWindow( res.header.errorMessage );
		}
		
		isWorking = false;
		
	}
	
	/// <summary>
	/// Returns a new array without the entries that carry uid, or an empty array when all match;
	/// friends must be non-null, because foreach over null throws.
	/// </summary>
	private FriendDataModel[] removeUid(FriendDataModel[] friends, int uid)
	{
		List<FriendDataModel> newFriends = new List<FriendDataModel>();

		foreach (FriendDataModel friend in friends) {
			if (friend.userData.uid != uid) {
				newFriends.Add(friend);
			}
		}

		return newFriends.ToArray();
	}

	private void getFriendApplyingListAgain()
	{
		// This only refreshes applyingFriendList in FriendListModel and does not rebuild rows.
		var action = MsgPackDataAPI.CreateConnection<ApplyingFriendListRes>( "/friend/getApplying" , onReceiveApplyingFriendAgain );
		Singleton<BasicConnectionUtility>.Instance.StartConnection( action , null , PageSwitchManager.Effect.None );
	}
	
	public void onReceiveApplyingFriendAgain( ApplyingFriendListRes res )
	{
		if (res.header.IsSuccess ()) {

			Singleton<DataBase>.Instance.GetModel<FriendListModel>().applyingFriendList = res.applyingFriendList;
			
		} else {
			Debug.LogWarning( "server error: [" + res.header.status + "]" + res.header.errorMessage );
		}
	}

	private void ShowInfoPopupWindow( string message )
	{			
		if( ConfirmWindow != null && OptionPopup != null && InfoPopup != null ) {
			ConfirmWindow.SetActive( true );
			// The info popup shares ConfirmWindow with the option popup, so the two children are
			// swapped.
			OptionPopup.SetActive( false );
			InfoPopup.SetActive( true );
			InfoHint.text = message;
			if( NGUICamera != null ) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
			}

			// フッターメニューのレイヤ更新(ホームボタンなども押せない状態にするため)
			FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );
		}
	}
	
	private void CloseInfoPopupWindow()
	{
		if( ConfirmWindow != null && OptionPopup != null && InfoPopup != null ) {
			ConfirmWindow.SetActive( false );
			// Restoring the option popup makes the next ConfirmWindow open show the request choice
			// again.
			OptionPopup.SetActive( true );
			InfoPopup.SetActive( false );

			if( NGUICamera != null ) {
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			}

			// フッターメニューの有効化
			FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_FOOTERMENU );
		}
	}



	/// <summary>
	/// 並び順ボタン
	/// </summary>
	public void OnSortButtonClicked()
	{
		// This guard ignores repeat taps until OnEnable clears sorting.
		if (sorting) {
			return;
		}

		sorting = true;

		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		UnitSortIndicatorModel unitIndicator = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		if( unitIndicator == null ) {
			// The indicator model is created when absent, so the flag can be set and stored for
			// the sort page.
			unitIndicator = ScriptableObject.CreateInstance( "UnitSortIndicatorModel" ) as UnitSortIndicatorModel;
		}
		unitIndicator.unitSortIndicator = false;
		Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitIndicator);

		// The sort page is loaded additively on top of this page, which stays alive.
		Singleton<PageSwitchManager>.Instance.SwitchPage( "friend_search_result_unit_sort_page" , PageSwitchManager.Effect.None , PageSwitchManager.LoadType.Additional , new UnitSortPageAtlasDLPrerask() );

		// フッターメニューのレイヤ更新
		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );
	}

	/// <summary>
	/// フレンド並び順変更メッセージ受け取り
	/// </summary>
	/// <param name="param">表示順フィルタリング</param>
	public void ExecuteFriendSortMessage( object param )
	{
		// param must be an int[] with at least two entries. Sorting starts from the full DataBase
		// array, not the current filteredList, so each sort replaces the previous one.
		int[] sortFilter = ( int[] )param;
		FriendDataModel[] tmpFriends = Singleton<DataBase>.Instance.GetModel<FriendDataModel[]>();
		filteredList = UIFriendSortUtility.SortAndFilter(tmpFriends, sortFilter[0], sortFilter[1]);
		// The DataBase array is still friendList, so OnEnable keeps this sorted filteredList.
		this.OnEnable();
	}


	/// <summary>
	/// ステータスボタン押下処理。
	/// </summary>
	private void OnSwitchStatusBtnClicked()
	{
		//	ボタン表示切替
		SwitchStatusBtn.SetActive( false ); 
		SwitchSkillBtn.SetActive( true ); 
		//	表示切替
		if (goSwitchContainer != null) {
			goSwitchContainer("status");
		}
	}

	/// <summary>
	/// スキルボタン押下処理。
	/// </summary>
	private void OnSwitchSkillBtnClicked()
	{
		//	ボタン表示切替
		SwitchSkillBtn.SetActive( false ); 
		SwitchStatusBtn.SetActive( true ); 
		//	表示切替
		if (goSwitchContainer != null) {
			goSwitchContainer("skill");
		}
	}

	/// <summary>
	/// This is called from OnEnable and by UIWrapContent when it recycles rows; nextIndex must be
	/// within 0 to filteredList.Length - 1.
	/// </summary>
	private void onInitializeScrollItem( GameObject go , int index , int nextIndex )
	{
		if (go == null) {
			return;
		}

		FriendSearchResultBaseController oneLine = go.GetComponent<FriendSearchResultBaseController>(); 
		
		if (oneLine != null) {
			FriendDataModel model = filteredList [nextIndex];
			oneLine.FriendData = model;
			oneLine.Init();

		}
	}
}
