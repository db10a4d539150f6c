/*
 * Builds the recycled scroll list of units from which the base card for enhancement is picked, and
 * passes the pick on to the enhancement page. OnEnable clears the grid, restores the panel state
 * saved in Awake, creates enough items to fill the visible area, and lets UIWrapContent refill
 * them through onInitializeScrollItem. Item clicks store a UnitSelectedModel in the DataBase and
 * switch page. The switch button cycles the shown property and saves it in PlayerPrefs. The sort
 * button opens the sort page, and ExecuteSortMessage sorts and rebuilds by calling OnEnable again.
 * Input is gated through the UI camera's event mask, which Update also uses to turn the sort
 * button's collider on or off.
 */
using System;
using UnityEngine;

/// <summary>
/// 強化基本カード選択画面のコントローラークラス
/// </summary>
public class EnhancementBaseCardSelectionPageController : UIControllerBase {
	/// <summary>
	/// NGUI haveCamera.
	/// </summary>
	public UICamera NGUICamera;

	/// <summary>
	/// The unit base.
	/// </summary>
	public GameObject UnitBase;

	/// <summary>
	/// The UI grid.
	/// </summary>
	public GameObject UIGrid;

    /// <summary>
    /// 表示スキルの切り替え.
    /// </summary>
    public GameObject SwitchButton;

    /// <summary>
    /// ソートボタン.
    /// </summary>
    public GameObject SortButton;

	/// <summary>
	/// パネルの最初のポジション.
	/// </summary>
	private Vector3 panelPosition;

	/// <summary>
	/// パネルの最初の位置.
	/// </summary>
	private Vector4 panelClipRange;

    /// <summary>
    /// 表示種類(所属、アビリティ、スキル、チアー)
    /// </summary>
    private int propertyIndex;

    /// <summary>
    /// ソート画面.
    /// </summary>
    private UnitSortPageController unitSortController;

    /// <summary>
    /// ページ名
    /// </summary>
    static string page;

    /// <summary>
    /// 切り替え
    /// </summary>
    static Action ux;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        // The panel's starting position and clip range are saved once here, so that each OnEnable
        // can scroll the list back to its top.
        var panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        this.panelPosition = panel.transform.localPosition;
        this.panelClipRange = panel.clipRange;

        if (!TutorialManager.IsFirstEnhancement()) {
            // ボタンを押せるようにする
            if (this.SwitchButton != null) {
                RegistUIButton( this.SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick );
            }

            if (this.SortButton != null) {
                RegistUIButton( this.SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
            }
        }
        else {
            // In the first-enhancement tutorial neither button is registered, and the switch
            // button is tinted gray to look inactive.
            this.SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update() {
        // The collider is enabled only while the mask is exactly the default layer bit, so setting
        // the mask to LAYER_NONE on a click also locks the sort button from the next frame on.
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1 << Config.LAYER_DEFAULT) {
            this.SortButton.GetComponent<BoxCollider>().enabled = true;
        } else {
            this.SortButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

	/// <summary>
	/// Init this instance.
	/// </summary>
	void OnEnable() {
		this.NGUICamera.gameObject.SetActive( true );

        if (TutorialManager.IsFirstEnhancement()) {
            // The tutorial overlay is loaded additively one second later, on top of this page.
            TutorialManager.ppt_id = 229;
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () =>
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "tutorial_overlay_page", 
                    PageSwitchManager.Effect.None, 
                    PageSwitchManager.LoadType.Additional, 
                    null, 
                    null);
            });
        }
		UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		UnitListModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();		
		// If either model is missing, the method stops here, leaving the old grid in place,
		// although the camera was already activated.
		if( userModel == null || unitModel == null ) {
			return;
		}
		
		// 再度表示するときのためにあらかじめ
		// スクロールの子要素を削除しておく
		for(int i = 0; i < this.UIGrid.transform.childCount; i++) {
			GameObject go = this.UIGrid.transform.GetChild(i).gameObject;
			// Destroy only takes effect at the end of the frame, so each old item is first
			// deactivated to hide it at once.
			go.SetActive( false );
			
			GameObject.Destroy( go );
		}
		
		// UIPanelのクリップ情報とポジション情報を設定する
		var panel = NGUITools.FindInParents<UIPanel>(UIGrid);
		panel.transform.localPosition = panelPosition;
		panel.clipRange = panelClipRange;
		
		UIWrapContent content = this.UIGrid.GetComponent<UIWrapContent>();
		UIGrid uiGrid = this.UIGrid.GetComponent<UIGrid>();

		// 描画する可能性のある要素数を取得する.
		var maxVisibleCount = (int)System.Math.Ceiling(panel.clipRange.w / uiGrid.cellHeight) + 1;
		// Example: clip height 600 and cell height 150 give ceil(4) + 1 = 5, so 20 items are kept
		// live.
		content.maxVisibleCount = maxVisibleCount * 4;

		// 表示する要素数を決める
		int numItems = content.maxVisibleCount;
		// With fewer visible units than that, for example 12, only 12 items are created.
		if( unitModel.VisibleLength < numItems ) {
			numItems = unitModel.VisibleLength;
		}
		// 指定する数分ループし、表示項目を生成
		content.maxCount = unitModel.VisibleLength;
		content.onInitializeItem = onInitializeScrollItem;
		for( int i = 0; i < numItems; ++i ) {
			GameObject item = CreateScrollItem();
			if( item != null ) {
				// Items created here are filled directly, with wrapIndex -1. Later refills come
				// from UIWrapContent through onInitializeItem.
				onInitializeScrollItem( item, -1, i );
				item.SetActive( true );
			}
		}
		
		// 選択用UIボタンの登録
		foreach(Transform transform in this.UIGrid.transform) {
			RegistUIButton( transform.gameObject, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}

        // チュートリアル時は強制で選べないように.
        if (TutorialManager.IsFirstEnhancement()) {
            for (int i = 0; i < 3; i++) {
                // An empty message shows the disabled sprite without text. This needs at least
                // three children under the grid.
                DisableUnit(this.UIGrid.transform.GetChild(i).gameObject, string.Empty);
            }
		}

		// 整列する
        this.UIGrid.GetComponent<UIGrid>().repositionNow = true;
        // wrap conentを更新させる
        content.Restart();

        SetSkillPreferences();

        SetAtlasTexture();
    }

    /// <summary>
    /// 選択できないユニットにする.
    /// </summary>
    /// <param name="UnitBase">Unit base.</param>
    public void DisableUnit(GameObject UnitBase, string message) {
        var unitBase = UnitBase.GetComponent<UnitBaseController>();
        // ボタンを押せないようにする
        UnregistUIButton(UnitBase);
        // The unregistered button ignores clicks, and the label and sprite mark the unit as
        // unselectable.
        unitBase.DisableLabel.text = message;
        unitBase.DisableSprite.SetActive(true);
    }

	/// <summary>
    /// ScrollList に追加する NGUIオブジェクトを取得する
	/// </summary>
	public GameObject CreateScrollItem() {
		// Each call instantiates the UnitBase prefab as a new child of the grid.
		return NGUITools.AddChild( this.UIGrid.gameObject, UnitBase );
	}

	/// <summary>
	/// 選択できるボタンが押されたときの動作.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnBaseSelectButtonClicked(GameObject sender) {
		// 選択したカードを保存する
		var selected = ScriptableObject.CreateInstance<UnitSelectedModel>();
		selected.unit = sender;
		selected.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>( selected );
		
		if (this.NGUICamera != null) {
			// Setting the mask to LAYER_NONE stops the UI camera from passing on further clicks
			// while the page change runs.
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (LayerMask)( 1 << Config.LAYER_NONE );
		}

        if (TutorialManager.IsFirstEnhancement())
        {
            // In the tutorial only the card with this master id moves on. Any other card gives
            // input back to this page.
            if (selected.unitModel.unitMstId == 50001)
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage(
                    "enhancement_page",
                    PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Clean,
                    new EnhancementPagePretask(),
                    null );
            }
            else if (this.NGUICamera != null)
            {
                // Any other card restores the default mask, so the player can choose again.
                this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (LayerMask)( 1 << Config.LAYER_DEFAULT );
            }
        } else {
			Singleton<PageSwitchManager>.Instance.SwitchPage( 
				"enhancement_page", 
				PageSwitchManager.Effect.Loading, 
				PageSwitchManager.LoadType.Clean,
				new EnhancementPagePretask(), 
				null );                
        }
	}

    /// <summary>
    /// 表示順設定
    /// </summary>
    public void SetSkillPreferences() {
        // -1 is the default when nothing has been saved; in that case the current propertyIndex is
        // kept.
        int preference = PlayerPrefs.GetInt( "enhancement_base_card_selection_page_preference", -1 );

        if( preference == -1 ) {
            return;
        }

        this.propertyIndex = preference;
        var items = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();

        foreach( var item in items ) {
            // The saved value is used directly as an index into DisplayProperties.
            item.showType = UnitBaseController.DisplayProperties[ propertyIndex ];
            item.Init();
        }
    }

    /// <summary>
    /// 表示種類を切り替えるボタンが押されたときの動作
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void OnSwitchButtonClicked( GameObject sender ) {
        // The index wraps around: with four display properties, index 3 goes back to 0.
        this.propertyIndex = ( this.propertyIndex + 1 ) % UnitBaseController.DisplayProperties.Length;

        var items = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        
        foreach( var item in items ) {
            item.showType = UnitBaseController.DisplayProperties[ this.propertyIndex ];
            item.Init();
        }

        // The value is saved under the same key that SetSkillPreferences reads, so the choice
        // outlasts the page.
        PlayerPrefs.SetInt( "enhancement_base_card_selection_page_preference", this.propertyIndex );
    }

    /// <summary>
    /// ソートボタンが押されたときの動作.
    /// </summary>
    public void OnSortButtonClicked() {
        if (NGUICamera != null) {
            // Input to this page is blocked while the sort page is open. Update keeps the sort
            // collider off for as long as the mask stays LAYER_NONE.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (LayerMask)(1 << Config.LAYER_NONE);
        }
        this.SortButton.GetComponent<BoxCollider>().enabled = false;

        var model = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        // 存在しなければ作る
        if (model == null)
            model = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;

        // 設定
        model.unitSortIndicator = true;

        //　DataBaseに保存
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(model);

        // 追加ページ呼び出し
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "unit_sort_page",
            PageSwitchManager.Effect.None,
            PageSwitchManager.LoadType.Additional,
            null,
            null );

        // The footer camera stops taking events, and the footer menu is moved to the default layer
        // while sorting.
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// ソート処理実行判断関数.
    /// UnitSortPageControllerから呼び出される.
    /// </summary>
    /// <param name="param">Param.</param>
    public void ExecuteSortMessage(object param) {
        // param must be an int array with at least two elements. Both are passed on unchanged to
        // SortUnits.
        var param_array = (int[])param;
        UIUnitSortUtility.SortUnits(param_array[0], param_array[1]);

        //UIWrapContentを構成する子要素数が1順目と2順目以降で子要素数が異なる。
        //そのため、1順目に構成した子要素(リポジション時と同じ時間経過)を破棄し、再構成する。
        UIWrapContent wrap = this.UIGrid.GetComponent<UIWrapContent>();
        if (wrap != null)
        {
            wrap.RemoveOnMove();
            // Calling OnEnable again rebuilds every item from the newly sorted list and restores
            // the panel to its top position.
            OnEnable();
        }
	}

	/// <summary>
	/// スクロールを初期化する.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="wrapIndex">Wrap index.</param>
	/// <param name="realIndex">Real index.</param>
	void onInitializeScrollItem( GameObject go, int wrapIndex, int realIndex ) {
		if( go == null ) {
			return;
		}		
		UnitListModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if( unitModel == null ) {
			return;
		}
		// Security
		if( realIndex < 0 || realIndex >= unitModel.VisibleLength ) {
			Debug.LogWarning( "real index is out of range. " + realIndex );
			return;
		}

		UnitBaseController controller = go.GetComponent<UnitBaseController>();
		if( controller != null ) {
			UnitSimpleModel model = unitModel.GetVisibleItem( realIndex );
			
			controller.UnitModel = model;
			// Recycled items take the current display property, so a switch made before scrolling
			// still applies.
			controller.showType = UnitBaseController.DisplayProperties[ propertyIndex ];
			controller.Init();

			// ボタンを押せるようにする
			RegistUIButton( controller.gameObject, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f );
		}
	}
}
