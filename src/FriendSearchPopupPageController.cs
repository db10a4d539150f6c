/*
 * Runs the friend search popup, which offers a keyword search and a condition search by category
 * and value. Both searches open the result page through a FriendSearchResultPagePretask tagged
 * with KEYWORD_SEARCH_CLICKED or CONDITION_SEARCH_CLICKED. OnEnable fills the category grid from
 * FriendSearchConfigModel and hooks the two centre-on-child scrollers. When those scrollers
 * settle, their callbacks rebuild the value grid and record the current category and value labels.
 * The back and search buttons play the close animation and then switch to the page popped from
 * PageRoot's history. _isSearching blocks a second search until the popup is enabled again, and
 * the camera's event mask moves between layers as the error popup opens and closes.
 */
using UnityEngine;
using System;

/// <summary>
/// フレンド探すページコントローラー
/// </summary>
public class FriendSearchPopupPageController : UIControllerBase
{
	/// <summary>
	/// キーワード検索ディラリゲータ
	/// </summary>
	public const int KEYWORD_SEARCH_CLICKED = 1;

	/// <summary>
	/// 条件検索ディラリゲータ
	/// </summary>
	public const int CONDITION_SEARCH_CLICKED = 2;

	/// <summary>
	/// Its parent receives the ExecuteSortMessage broadcast sent after the search button's close
	/// animation.
	/// </summary>
	public GameObject Page;

	/// <summary>
	/// NGUIカメラ
	/// </summary>
	public Camera NGUICamera;

	/// <summary>
	/// SortGroup（表示・非表示セットで移動）
	/// </summary>
	public GameObject SortGroup;

	/// <summary>
	/// 戻るボタンオブジェクト
	/// </summary>
	public GameObject BackButton;

	/// <summary>
	/// 検索ボタンオブジェクト
	/// </summary>
	public GameObject SearchButton;

	/// <summary>
	/// 表示のアニメーション名
	/// </summary>
	public string animation_on_name;

	/// <summary>
	/// 非表示のアニメーション名
	/// </summary>
	public string animation_off_name;

	/// <summary>
	/// カテゴリを生成するグリット
	/// </summary>
	public UIGrid UIGridCategory;

	/// <summary>
	/// 条件を生成するグリット
	/// </summary>
	public UIGrid UIGridValue;

	/// <summary>
	/// 条件のベースオブジェクト
	/// </summary>
	public GameObject ValueBase;

	/// <summary>
	/// キーワード入力ラベル
	/// </summary>
	public UILabel KeywordLabel;

	/// <summary>
	/// 初期キーワード文字列
	/// </summary>
	private string _defaultKeywordStr;

	/// <summary>
	/// キーワード検索結果ボタン
	/// </summary>
	public GameObject KeywordSearchResultButton;

	/// <summary>
	/// 条件検索結果ボタン
	/// </summary>
	public GameObject ConditionSearchResultButton;

	//「パーティー選択」ページか、「設定」ページか
	public static string PrePageName;

	//フレンド検索設定モデル
	FriendSearchConfigModel searchConfig;

	//カテゴリ候補リスト
	public UserSearchCategoryModel[] CategoryList;

	//カテゴリにぶら下がる条件リスト
	public UserSearchValueModel[] CatValueList;
	
	//上下スクロール可能スクロールビュー
	CustomUICenterOnChild CategoryUICOC;
	/// <summary>
	/// Both scrollers are fetched on the first OnEnable that finds them null, and they keep the
	/// onFinished handlers set there.
	/// </summary>
	CustomUICenterOnChild ValueUICOC;
	
	/// <summary>
	/// The category item handled by the last settle callback; a settle that lands on this same
	/// object does nothing.
	/// </summary>
	GameObject CurrentCategoryItem;

	/// <summary>
	/// Label text of the chosen category, matched against the CategoryList labels to find the
	/// category key.
	/// </summary>
	public string CurrentCategoryLabel;

	/// <summary>
	/// The value item taken as selected, reset from the value scroller after each category change
	/// or condition search.
	/// </summary>
	GameObject CurrentValueItem;
	
	/// <summary>
	/// Label text of the chosen value.
	/// </summary>
	public string CurrentValueLabel;

	/// <summary>
	/// The first child of the category grid, set while OnEnable fills it and used when the centred
	/// object is inactive.
	/// </summary>
	GameObject FirstCategoryItem;
	
	/// <summary>
	/// Fallback used by OnValueSelected when the centred value item is inactive.
	/// </summary>
	GameObject FirstValueItem;

	/// <summary>
	/// エラーポップアップ
	/// </summary>
	public GameObject ErrorPopup;

	/// <summary>
	/// エラーメッセージラベル
	/// </summary>
	public UILabel ErrorMessLabel;

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public GameObject ErrorPopupBackBtn;
	
	/// <summary>
	/// 多重検索防止
	/// </summary>
	private bool _isSearching;

    /// <summary>
    /// Registers the button handlers. _defaultKeywordStr is read here, before any input, so a label
    /// that still holds this text later counts as no keyword entered.
    /// </summary>
    void Awake()
    {
        // 戻るボタンのイベントを登録
        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        // 検索ボタンのイベントを登録
        if (SearchButton != null)
        {
            RegistUIButton(SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
		if (KeywordSearchResultButton != null) {
			RegistUIButton(KeywordSearchResultButton, "OnKeywordSearchResultButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
        if (ConditionSearchResultButton != null) {
			RegistUIButton(ConditionSearchResultButton, "OnConditionSearchResultButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
        if (KeywordLabel != null) {
            _defaultKeywordStr = KeywordLabel.text;
        }
        if (ErrorPopupBackBtn != null) {
            RegistUIButton(ErrorPopupBackBtn, "OnErrorPopupBackBtnClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    void Start()
    {
    }
    
    /// <summary>
    /// Runs on every show: it clears _isSearching, limits camera events to the popup layer and
    /// re-reads the search config into both lists.
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture();

        _isSearching = false;

        if(NGUICamera != null) {
            // A mask of 1 << layer lets UICamera deliver events only to objects on that one layer.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
        
        // Both grids are needed; if either is unassigned, the scrollers and lists are not set up.
        if(UIGridCategory == null || UIGridValue == null) { return; }
        // The handlers are attached only while the cached component is null, so re-enabling does
        // not assign them again.
        if(CategoryUICOC == null) {
            CategoryUICOC = UIGridCategory.gameObject.GetComponent<CustomUICenterOnChild>();
            CategoryUICOC.onFinished   = OnCategorySelected;
        }
        if(ValueUICOC == null) {
            ValueUICOC = UIGridValue.gameObject.GetComponent<CustomUICenterOnChild>();
            ValueUICOC.onFinished   = OnValueSelected;
        }

        searchConfig = Singleton<DataBase>.Instance.GetModel<FriendSearchConfigModel>();
        if(searchConfig != null) {
            CategoryList = searchConfig.userSearchCategory;
            //カテゴリ候補リストの最大数＋１までUIGrid内のItemをループして
            int cnt = 0;
            // Reuses the grid's existing children instead of creating items. With 3 categories and
            // 5 children, children 0 to 2 are shown and labelled and children 3 and 4 are hidden.
            // Categories beyond the child count get no item.
            foreach(Transform child in UIGridCategory.transform) {
                if(cnt < CategoryList.Length) {
                    child.gameObject.SetActive(true);
                    child.GetComponentInChildren<UILabel>().text = CategoryList[cnt].label;
                    if(cnt == 0) FirstCategoryItem = child.gameObject;
                }
                else {
                    child.gameObject.SetActive(false);
                }
                cnt++;
            }
            // Repositions the grid after the visibility changes and centres the first item.
            UIGridCategory.repositionNow = true;
            if(CategoryUICOC != null) {
                CategoryUICOC.Recenter(0);
            }
        }
        // The value lists read here are what OnCategorySelected uses to fill the value grid.
        if(searchConfig != null) {
            CatValueList = searchConfig.userSearchValue;
        }
    }

    /// <summary>
    /// Settle callback of the category scroller. Its body runs one frame later through
    /// CoroutineUtility, and only when the centred item differs from CurrentCategoryItem.
    /// </summary>
    void OnCategorySelected()
    {
        Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(1, () => { 
        //選択中オブジェクトと一致していなければ、各ステータスラベルのアップデートとSetActive(true)
        if(CurrentCategoryItem != CategoryUICOC.centeredObject) {

            //それまでの条件子Itemを削除する。
            // Destroy takes effect at the end of the frame, so the old value items are detached as
            // well; Recenter(0) below then sees only the new ones.
            GameObjectUtility.ClearChildren(UIGridValue.gameObject);
            
            //初期化しているかどうか
            if(!CategoryUICOC.centeredObject.activeSelf) {
                // An inactive centred object falls back to the first category item recorded by
                // OnEnable.
                CurrentCategoryItem = FirstCategoryItem;
            }
            else {
                CurrentCategoryItem = CategoryUICOC.centeredObject;
            }
            CurrentCategoryItem.SetActive(true);
            UILabel label = CurrentCategoryItem.GetComponentInChildren<UILabel>();
            CurrentCategoryLabel = label.text;

            // Maps the label back to its category key. The loop does not stop at a match, so when
            // labels repeat the last match wins. No match leaves the value grid empty.
            string category = string.Empty;
            foreach(UserSearchCategoryModel m in CategoryList) {
                if(m.label == CurrentCategoryLabel) {
                    category = m.category;
                }
            }
            if(category != string.Empty) {
                // The break below means only the first UserSearchValueModel with this category
                // fills the grid.
                foreach(UserSearchValueModel m in CatValueList) {
                    if(m.category == category) {
                        //値リストの値を子Itemに表示する。
                        foreach(var vl in m.valueList) {
                            // Each value gets a new copy of ValueBase under the value grid, and
                            // the copy's first child must carry the UILabel.
                            GameObject obj = NGUITools.AddChild(UIGridValue.gameObject, ValueBase);
                            var childLabel = obj.transform.GetChild(0).GetComponent<UILabel>();
                            childLabel.text = vl.label;
                            obj.SetActive(true);
                        }
                        UIGridValue.repositionNow = true;
                        if(ValueUICOC != null) {
                            // Centres the first new value and takes it as the selection, so
                            // CurrentValueLabel follows the new category even if the value
                            // scroller is never touched.
                            ValueUICOC.Recenter(0);
                            // An empty valueList can leave this null and throw on the next line.
                            CurrentValueItem = ValueUICOC.centeredObject;
                        	CurrentValueItem.SetActive(true);
                        	CurrentValueLabel = CurrentValueItem.gameObject.GetComponentInChildren<UILabel>().text;
                        }
                        break;
                    }
                }
            }
        }
        });
    }

    /// <summary>
    /// Settle callback of the value scroller. Like the category handler it runs a frame later and
    /// updates CurrentValueItem and its label only when the centred object has changed.
    /// </summary>
    void OnValueSelected()
    {
        //選択中オブジェクトと一致していなければ、各ステータスラベルのアップデートとSetActive(true)
        Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(1, () => { 
        if(ValueUICOC != null && CurrentValueItem != ValueUICOC.centeredObject) {
            //初期化しているかどうか
            if(!ValueUICOC.centeredObject.activeSelf) {
                CurrentValueItem = FirstValueItem;
            }
            else {
                CurrentValueItem = ValueUICOC.centeredObject;
            }
            CurrentValueItem.SetActive(true);
            UILabel label = CurrentValueItem.GetComponentInChildren<UILabel>();
            CurrentValueLabel = label.text;
        }
        });
    }
    
    void OnDisable()
    {
    }

    /// <summary>
    /// the view to front on 1 shot animation finished.
    /// </summary>
    public void OnBackButtonClicked()
    {
        // Moving the mask to LAYER_NONE takes input away from the popup while the close animation
        // plays.
        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        // Only the animation state named animation_off_name is acted on; if none matches, the mask
        // change is the only effect.
        foreach (AnimationState state in SortGroup.animation) {
            if (state.name == this.animation_off_name) {
                SortGroup.animation.Play(this.animation_off_name);
                if (Singleton<CoroutineUtility>.Instance != null) {
					// The popped entry is the page to return to, and an empty result skips the
					// switch.
					string page = PageRoot.PopHistory();
                    if (!string.IsNullOrEmpty(page)) {
                        //前ページスタックを切る
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () => {
                            // Runs after state.length seconds, once the close animation has
                            // played. PopHistory is then called a second time, after the switch.
                            Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null); 

							PageRoot.PopHistory();
						});
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// the view to back on 1 shot animation finished.
    /// </summary>
    public void OnSearchButtonClicked()
    {

        // Follows the same close-and-return sequence as the back button, but it leaves input
        // enabled and follows the switch with a sort broadcast.
        foreach (AnimationState state in SortGroup.animation) {
            if (state.name == this.animation_off_name) {
                SortGroup.animation.Play(this.animation_off_name);
                if (Singleton<CoroutineUtility>.Instance != null) {
					string page = PageRoot.PopHistory();
                    if (!string.IsNullOrEmpty(page)) {
                        //前ページスタックを切る
                        Singleton<CoroutineUtility>.Instance.WaitAndExecute(state.length, () => {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null);
							PageRoot.PopHistory();

                            // The category scroller's centred item gives the first flag and the
                            // value scroller's gives the second. Both are read when the delayed
                            // callback runs, not at click time.
                            int formationStyle   = getSelectedBattleType(true);
                            int leaderFormationStyle  = getSelectedBattleType(false);
                            int[] flgs = new int[] {formationStyle, leaderFormationStyle};
                            // BroadcastMessage reaches components on Page's parent and all its
                            // descendants. DontRequireReceiver keeps it silent when none of them
                            // defines ExecuteSortMessage.
                            Page.transform.parent.BroadcastMessage("ExecuteSortMessage", flgs, SendMessageOptions.DontRequireReceiver);
						});
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Reads the centred item of the category grid (true) or the value grid (false), drops the
    /// first six characters of its GameObject name and parses the rest as an int. For example, a
    /// name whose text from the seventh character on is "12" gives 12, while text that does not
    /// parse gives 0 after a warning.
    /// </summary>
    private int getSelectedBattleType ( bool battleType ) 
    {
        int ret ;
        string name = null ;
        if ( battleType ) {
            name = UIGridCategory.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6) ;
        } else {
            name = UIGridValue.GetComponent<CustomUICenterOnChild>().centeredObject.gameObject.name.Substring(6) ;
        }
        
        bool isSuccess = Int32.TryParse ( name, out ret ) ;

        if ( ! isSuccess ) {
            Debug.LogWarning ( "getSelectedBattleType : " + ret + " unvalid game object name" ) ;
            ret = 0 ;
        }
        
        return ret ;
    }

	/// <summary>
	/// 検索結果ボタンクリック
	/// </summary>
	public void OnKeywordSearchResultButtonClicked() {

		// Ignored while a search page switch is already under way; only OnEnable clears the flag.
		if(_isSearching) { return; }

		// A label that still shows the text captured in Awake means nothing was typed.
		if(_defaultKeywordStr == KeywordLabel.text) {
			ErrorMessLabel.text = "キーワードが入力されていません。\nキーワードを入力してください。";
			ErrorPopup.SetActive(true);
			// Moves camera events to the common layer so the error popup takes input, and puts the
			// footer on the default layer; OnErrorPopupBackBtnClicked undoes both.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DCOMMON;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			return;
		}

        UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        // The typed text is compared with the player's uid as a string, so only an exact textual
        // match is rejected.
        if (userData.uid.ToString() == KeywordLabel.text) {
			ErrorMessLabel.text = "自身のUIDは検索できません。";
			ErrorPopup.SetActive(true);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DCOMMON;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			return;
        }

		// Set before the switch so repeated taps during loading are ignored.
		_isSearching = true;
		// The pretask carries this controller and the keyword flag to the result page, which is
		// loaded with the Loading effect and a Reload.
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_search_result_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Reload, new FriendSearchResultPagePretask(this, FriendSearchPopupPageController.KEYWORD_SEARCH_CLICKED));
	}

	/// <summary>
	/// フレンド検索条件決定
	/// </summary>
	public void OnConditionSearchResultButtonClicked() {

		if(_isSearching) { return; }

		// Takes the value centred now; if nothing is centred, the first value is centred and used,
		// and its label recorded.
		CurrentValueItem = ValueUICOC.centeredObject;
		if(CurrentValueItem == null) {
			ValueUICOC.Recenter(0);
            CurrentValueItem = ValueUICOC.centeredObject;
            CurrentValueItem.SetActive(true);
            CurrentValueLabel = CurrentValueItem.gameObject.GetComponentInChildren<UILabel>().text;
		}

		_isSearching = true;
		Singleton<PageSwitchManager>.Instance.SwitchPage("friend_search_result_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Reload, new FriendSearchResultPagePretask(this, FriendSearchPopupPageController.CONDITION_SEARCH_CLICKED));
	}

	/// <summary>
	/// エラーポップアップの戻るボタンクリック時
	/// </summary>
	private void OnErrorPopupBackBtnClicked() {
		// Clears the message and returns camera events to the popup layer and the footer to its
		// own layer, reversing the error path.
		ErrorMessLabel.text = string.Empty;
		ErrorPopup.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
}
