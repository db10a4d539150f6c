/*
 * Runs the friend search page. Awake wires the footer and page buttons to handler methods, and
 * greys out and disables the home button when the tutorial forbids opening home. On first show,
 * OnEnable builds the category popup from the search config model, selects the first category and
 * subscribes OnCategoryChanged. It then fills the value popup from the first value entry and
 * updates the friend-request notice bubble. OnCategoryChanged maps the chosen label back to a
 * category key and refills the value popup from the value entry with that key.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マイフレンド検索ページ
/// </summary>
public class FriendSearchPageController : UIControllerBase
{
	public const int KEYWORD_SEARCH_CLICKED = 1;
	public const int CONDITION_SEARCH_CLICKED = 2;

	#region Footer Menu
	/// <summary>
	/// ホームボタン
	/// </summary>
	public GameObject HomeButton;
	
	/// <summary>
	/// フレンドお知らせボタン
	/// </summary>
	public GameObject FriendNoticeButton;
	
	/// <summary>
	/// フレンド一覧ボタン
	/// </summary>
	public GameObject FriendListButton;
	#endregion
	
	/// <summary>
	/// 検索ボタン
	/// </summary>
	public GameObject KeywordSearchResultButton;
	
	/// <summary>
	/// 条件検索ボタン
	/// </summary>
	public GameObject ConditionSearchResultButton;
		
	/// <summary>
	/// 戻るボタン
	/// </summary>
	public GameObject ReturnButton;
	
	/// <summary>
	/// 検索条件を入力
	/// </summary>
	public UILabel KeywordLabel;
	
	public UIPopupList CategoryPopupList;

	public UIPopupList ValuePopupList;
	
	public UserSearchCategoryModel[] CategoryList;
	
	public UserSearchValueModel[] CatValueList;

    public UILabel LabelFriendNoticeBubble;

	FriendSearchConfigModel searchConfig;

	FriendApplyCountModel friendApplyCount;
	
	private void Awake()
	{
		// The null checks let this controller run in layouts that leave out some of these buttons.
		if( HomeButton != null ) {
			// チュートリアル中でホーム禁止の場合はボタン無効化
			if( !TutorialManager.CanOpenHome() ) {
				// While the tutorial forbids home, the button is unregistered and its sprite
				// turned gray, so it both looks and acts disabled.
				UnregistUIButton( HomeButton );
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			else {
				RegistUIButton( HomeButton , "OnHomeButtonClicked" , UIButtonMessage.Trigger.OnClick );
			}
		}
		if( FriendNoticeButton != null ) {
			RegistUIButton( FriendNoticeButton , "OnFriendNoticeButtonClicked" , UIButtonMessage.Trigger.OnClick );
		}
		if( FriendListButton != null ) {
			RegistUIButton( FriendListButton , "OnFriendListButtonClicked" , UIButtonMessage.Trigger.OnClick );
		}
		if( KeywordSearchResultButton != null ) {
			RegistUIButton( KeywordSearchResultButton , "OnKeywordSearchResultButtonClicked" , UIButtonMessage.Trigger.OnClick );
		}
		if( ConditionSearchResultButton != null ) {
			RegistUIButton( ConditionSearchResultButton , "OnConditionSearchResultButtonClicked" , UIButtonMessage.Trigger.OnClick );
		}
		if( ReturnButton != null ) {
			RegistUIButton( ReturnButton , "OnReturnButtonClicked" , UIButtonMessage.Trigger.OnClick );
		}
	}
	
	private void OnEnable()
	{
		if( CategoryPopupList == null || ValuePopupList == null ) { return; }

		// Once both popups hold a selection, re-enabling keeps the current choices and skips
		// rebuilding, so the lists are built only on first show or after a popup was cleared.
		if( CategoryPopupList.value != string.Empty && ValuePopupList.value != string.Empty ) { return; }

		searchConfig = Singleton<DataBase>.Instance.GetModel<FriendSearchConfigModel> ();

		CategoryList = searchConfig.userSearchCategory;

		List<string>categoryItems = new List<string> ();

		foreach (UserSearchCategoryModel catItem in CategoryList) {

			// Categories with an empty label are skipped, so popup positions need not match
			// CategoryList positions; OnCategoryChanged therefore matches by label, not by index.
			if( catItem.label == string.Empty ) { continue; }
			
			categoryItems.Add (catItem.label);
		}

		CategoryPopupList.items.Clear ();
		CategoryPopupList.items = categoryItems;

		CategoryPopupList.value = CategoryPopupList.items [0];
		EventDelegate.Add (CategoryPopupList.onChange, OnCategoryChanged);

		CatValueList = searchConfig.userSearchValue;

		// 初期値設定
		if( CatValueList.Length > 0 ) {

			// The initial value list is taken from the first value entry by position, not looked
			// up by category key as OnCategoryChanged does.
			UserSearchValueListModel[] valueItems = CatValueList[0].valueList;

			List<string>valueLists = new List<string> ();
			
			foreach (UserSearchValueListModel catItem in valueItems) {

				if( catItem.label == string.Empty ) { continue; }
				
				valueLists.Add (catItem.label);
			}

			ValuePopupList.items.Clear ();
			ValuePopupList.items = valueLists;
			
			ValuePopupList.value = ValuePopupList.items [0];
		}

		friendApplyCount = Singleton<DataBase>.Instance.GetModel<FriendApplyCountModel>();
		// A zero count hides the bubble's parent object; otherwise the count is shown as text, for
		// example 3 becomes "3".
		if( friendApplyCount.friendApplyCount == 0 ) {
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(false);
		}
		else {
			LabelFriendNoticeBubble.text = friendApplyCount.friendApplyCount + string.Empty;
			LabelFriendNoticeBubble.transform.parent.gameObject.SetActive(true);
		}
	}
	
	public void OnCategoryChanged()
	{
		// UIPopupList.current is the popup whose change raised this callback.
		string selectedCategory = UIPopupList.current.value;
		string catKey = string.Empty;

		// This is a reverse lookup from label to category key; the loop does not break, so with
		// duplicate labels the last match wins.
		foreach (UserSearchCategoryModel catItem in CategoryList) {
			if( catItem.label == selectedCategory ) {
				catKey = catItem.category;
			}
		}

		// If no category carries the selected label, the value popup keeps its current items.
		if( catKey != string.Empty ) {

			foreach (UserSearchValueModel catValue in CatValueList) {
				if( catValue.category == catKey ) {
					// Every value entry whose category matches refills the popup, so with
					// duplicates the last one wins; unlike OnEnable, empty labels are kept here.
					ValuePopupList.items.Clear();
					foreach (UserSearchValueListModel catValueItem in catValue.valueList) {
						ValuePopupList.items.Add(catValueItem.label);
					}

					// The first value of the new category becomes the selection.
					ValuePopupList.value = ValuePopupList.items[0];
				}
			}
		}
	}

	#region Footer Menu Events
	/// <summary>
	/// ホームボタン押下
	/// </summary>
	public void OnHomeButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true));
	}
	
	/// <summary>
	/// フレンドお知らせボタン押下
	/// </summary>
	public void OnFriendNoticeButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_notice_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean, new FriendNoticePagePretask());
	}
	
	/// <summary>
	/// フレンド一覧ボタン押下
	/// </summary>
	public void OnFriendListButtonClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
	}
	#endregion
	
	/// <summary>
	/// 検索ボタン
	/// </summary>
	public void OnKeywordSearchResultButtonClicked()
	{
		
	}

	/// <summary>
	/// 条件検索ボタン
	/// </summary>
	public void OnConditionSearchResultButtonClicked()
	{
		
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// Return leads to the friend list page, with the same call as the footer friend list
		// button.
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
	}
}
