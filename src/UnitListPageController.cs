/*
 * Runs a scrolling unit list page that behaves differently by UnitListProperties.Mode: picking a
 * union base unit, picking up to five material units, or opening unit details. Init clears the
 * selection, wires the counter, confirm popup and detail buttons, and sizes the clip panel. It
 * then hides every cached grid item and fills only enough items to cover the visible rows plus
 * one, leaving UIWrapContent to refill recycled items through onInitializeScrollItem. Input is
 * gated by the UICamera eventReceiverMask: popups, detail view and page switches move it off the
 * default layer, and Update only lets the sort button take taps while it is on the default layer.
 * A sort result comes back through ExecuteSortMessage, which sorts the data and reruns Init.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UnitListPageController : UIControllerBase
{
	// Component refs
	public UnitCounter UnitCounter;
	public UnitDetail UnitDetail;
	public UnitListConfirmPopup UnitListConfirmPopup;

	public UIGradientLabel Title;
	public UILabel SubTitle;

	// GameObject refs
	public GameObject UnitBase;
	public UILabel LabelUnit;

	public GameObject ReturnButton;
	public GameObject SwitchButton;
	public GameObject SortButton;

	public GameObject UIGrid;

	public UnityEngine.Camera NGUICamera;

	//////////////////////////////////////
	// properties
	private List<UnitBaseController> cachedUnitController = null;
	/// <summary>
	/// Maps each grid item GameObject to its controller. onInitializeScrollItem, EnableUnit and
	/// DisableUnit skip any object that is not a key here, so every item must be added when it is
	/// found or cloned.
	/// </summary>
	private Dictionary<GameObject, UnitBaseController> cachedUnitObject = null;
	private UIWrapContent wrapContent = null;
	/// <summary>
	/// Index into UnitListProperties.LocalShowTypeArray. OnSwitchButtonClicked wraps it, and
	/// setUnitParameter applies it to items as they are filled.
	/// </summary>
	int currentUnitShowTypeKey = 0;

	/// <summary>
	/// Awake時にユニットの控え用オブジェクトを作成する
	/// </summary>
	private void Awake()
	{
		// A UnitBase with no parent is first instantiated under UIGrid, so that
		// UnitBase.transform.parent is the grid that CreateScrollItem scans for reusable items.
		if (UnitBase.transform.parent == null) UnitBase = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
		// The shared hidden copy is made only when UnitListProperties.UnitBase is still null, so
		// later Awake calls keep the first copy.
		if (UnitListProperties.UnitBase == null)
		{
			UnitListProperties.UnitBase = GameObjectUtility.Clone("unit_base", UnitBase);
			UnitListProperties.UnitBase.transform.parent = this.gameObject.transform;
			UnitListProperties.UnitBase.SetActive(false);
		}

		cachedUnitController = new List<UnitBaseController>();
		cachedUnitObject = new Dictionary<GameObject, UnitBaseController>();

		// The items already under the grid at Awake are cached here. Items cloned later by
		// CreateScrollItem are added when they are made.
		foreach(UnitBaseController unitBaseCont in UIGrid.GetComponentsInChildren<UnitBaseController>())
		{
			cachedUnitController.Add(unitBaseCont);
			cachedUnitObject.Add(unitBaseCont.gameObject, unitBaseCont);
		}

		// Init and ExecuteSortMessage use this component without a null check on this field, so
		// UIGrid is expected to carry a UIWrapContent.
		wrapContent = UIGrid.GetComponent<UIWrapContent>();
	}

	void OnEnable()
	{
		NGUICamera.gameObject.SetActive(true);
	}

	/// <summary>
	/// ボタンを初期化する
	/// </summary>
	private void registerButtons()
	{
		// Only buttons that exist and are active at the moment of the call are wired; inactive
		// ones get no handler.
		if (ReturnButton != null && ReturnButton.activeSelf == true)
		{
			RegistUIButton(ReturnButton, "OnReturnButtonClicked");
		}
		if (SwitchButton != null && SwitchButton.activeSelf == true)
		{
			RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
		}
		if (SortButton != null && SortButton.activeSelf == true)
		{
			RegistUIButton(SortButton, "OnSortButtonClicked");
		}
	}

	/// <summary>
	/// UnitBaseに対してイベントを登録する
	/// </summary>
	/// <param name="button"></param>
	private void RegisterUnitBaseButton(GameObject button)
	{
		// The tap handler follows the current mode. setUnitParameter calls this on every fill, so
		// a recycled item always gets the handler for the mode in force.
		switch (UnitListProperties.Mode)
		{
			case UnitListProperties.UnitListMode.UnionBaseSelect:
				RegistUIButton(button, "OnUnitButtonClicked");
				break;
			case UnitListProperties.UnitListMode.UnionMaterialSelect:
				RegistUIButton(button, "OnUnitCountButtonClicked");
				break;
			default:
				RegistUIButton(button, "OnUnitDetailButtonClicked");
				break;
		}
	}

	/// <summary>
	/// ユニットボタンを選択した際の動作
	/// </summary>
	/// <param name="sender"></param>
	public void OnUnitButtonClicked(GameObject sender)
	{
		// Setting the mask to LAYER_NONE stops further taps while the page switch runs.
		if (NGUICamera != null) NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		UnitListProperties.SelectedModel = sender.GetComponent<UnitBaseController>().UnitModel;
		UnitListProperties.DoUnion = false;
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_union_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitUnionPagePretask(), null);
	}

	/// <summary>
	/// 素材ユニットボタンを選択した際の動作
	/// </summary>
	/// <param name="sender"></param>
	public void OnUnitCountButtonClicked(GameObject sender)
	{
		UnitBaseController ctrl = sender.GetComponent<UnitBaseController>();
		UnitSimpleModel model = ctrl.UnitModel;

		// Caps the selection at five. With five already chosen, tapping a sixth unselected unit
		// returns with no change, but tapping one of the five still deselects it.
		if(!UnitListProperties.SelectList.Contains(model) && UnitListProperties.SelectList.Count >= 5) return;

		if(UnitListProperties.SelectList.Contains(model))
		{
			UnitListProperties.removeSelectList(model);
			ctrl.isInMaterial = false;
		}
		else
		{
			UnitListProperties.addSelectList(model);
			ctrl.isInMaterial = true;
		}
		UnitCounter.UpdateCount();
		ctrl.Init();

		// Order numbers come from list positions, so removing one material can change the numbers
		// shown on other items; every item is redrawn.
		refreshSelectList();
	}

	/// <summary>
	/// 合成リストを再描画
	/// </summary>
	private void refreshSelectList()
	{
		// Walks every child of the grid, hidden ones included, so reused items keep current
		// numbers.
		for (int i = 0; i < UIGrid.transform.childCount; ++i)
		{
			Transform unitTransform = UIGrid.transform.GetChild(i);
			UnitBaseController controller = unitTransform.GetComponent<UnitBaseController>();
			UnitSimpleModel model = controller.UnitModel;
			// IndexOf gives -1 for an unselected unit, so MaterialIdx is 0 there; the third
			// selected unit gets 3.
			controller.MaterialIdx = UnitListProperties.SelectList.IndexOf(model) + 1;

			if(UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionMaterialSelect)
			{
				if(controller != null)
				{
				}
				else
				{
					Debug.LogWarning("??");
				}
				// Marks a unit as limit-breakable when it is enabled, not yet chosen, and shares
				// the base unit's unique id, with base level plus pending count below 4. Example:
				// base at 2 with 1 pending gives 3, so true; base at 3 with 1 pending gives 4, so
				// false.
				if(controller
					&& controller.UnitModel != null
					&& !controller.DisableSprite.activeSelf
					&& UnitListProperties.SelectedModel.unitMst.unitUniqueId == controller.UnitModel.unitMst.unitUniqueId
					&& !UnitListProperties.SelectList.Contains(controller.UnitModel)
					&& UnitListProperties.SelectedModel.limitBreakLevel + UnitListProperties.limitBreakNum < 4)
					controller.SetLimitbreakable(true);
					else controller.SetLimitbreakable(false);
			}
			controller.Init();
		}
	}

	/// <summary>
	/// ソートボタンの有効状態を制御
	/// </summary>
	void Update()
	{
		// Runs every frame, so the sort button's collider follows the mask. Any popup or page
		// switch that moves the mask off LAYER_DEFAULT also blocks sorting.
		if(NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT))
			SortButton.GetComponent<BoxCollider>().enabled = true;
			else SortButton.GetComponent<BoxCollider>().enabled = false;
	}

	/// <summary>
	/// 終了時の処理
	/// </summary>
	public void OnDisable()
	{
		// Clears long-press targets first, then removes the tap handlers from every grid item.
		setUnitLongPressEnabled(false);

		// ボタンを削除
		foreach (Transform c in UIGrid.transform)
		{
			UnregistUIButton(c.gameObject);
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init() 
	{
        Title.text = UnitListProperties.ListTitle;
        SubTitle.text = UnitListProperties.ListSubTitle;

		/*
		 * ユニット合成リストの場合はReturnボタンを非表示にする
		 */
		if (UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionBaseSelect) {
			// In UnionBaseSelect mode the Return button is hidden; every other mode shows it.
			ReturnButton.SetActive(false);
		} else {
			ReturnButton.SetActive(true);
		}

		/*
		 * 素材リストなどをクリア
		 */
		UnitListProperties.clearSelectList();

        // ユニットカウンターを初期化
        UnitCounter.gameObject.SetActive(UnitListProperties.UnitCounterEnabled);
        {
            if (UnitCounter.ButtonOk != null && UnitCounter.ButtonOk.activeSelf == true) {
                // The counter's OK button is routed to the UnitCounter object, not to this page.
                RegistUIButton(UnitCounter.ButtonOk, UnitCounter.gameObject, "OnOkButtonClicked");
            }
            // The callback passed to the counter opens the confirm popup. It moves the event mask
            // to the popup layer so the list under it stops taking taps.
            UnitCounter.Init(() =>
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
                UnitListConfirmPopup.gameObject.SetActive(true);
                UnitListConfirmPopup.Init(null, null);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            });
        }
		
		// ユニットリストコンファームポップアップを初期化
		UnitListConfirmPopup.gameObject.SetActive(false);
		// All four popup buttons are wired only when the popup's OK button exists and is active,
		// and each message goes to the popup object.
		if(UnitListConfirmPopup.ButtonOk!= null && UnitListConfirmPopup.ButtonOk.activeSelf == true) {
			RegistUIButton(UnitListConfirmPopup.ButtonOk, UnitListConfirmPopup.gameObject, "OnOkButtonClicked");
			RegistUIButton(UnitListConfirmPopup.ButtonCancel, UnitListConfirmPopup.gameObject, "OnCancelButtonClicked");
			RegistUIButton(UnitListConfirmPopup.AttentionButtonCancel, UnitListConfirmPopup.gameObject, "OnAttentionCancelClicked");
			RegistUIButton(UnitListConfirmPopup.AttentionButtonOk, UnitListConfirmPopup.gameObject, "OnAttentionOkClicked");
		}

        // ユニットの詳細画面を初期化
        {
            UnitDetail.gameObject.SetActive(false);
            RegistUIButton(UnitDetail.ReturnButton, "OnUnitDetailReturnButtonClicked");
        }

		// ユニット表示枠サイズを決定
		UIPanel uiPanel = UIGrid.transform.parent.gameObject.GetComponent<UIPanel>();
		// The clip size comes from UnitListProperties.GridRange, and the panel's y position is
		// always set to -3.
		uiPanel.clipRange = UnitListProperties.GridRange;
		uiPanel.transform.localPosition = new Vector3(uiPanel.transform.localPosition.x , -3, uiPanel.transform.localPosition.z);

		// ユニットイベント　長押し
		setUnitLongPressEnabled(UnitListProperties.UnitLongPressEnabled);

        registerButtons();

		// The search starts at the UIGrid object itself, so a UIGrid component on that object or
		// on a parent is found.
		UIGrid grid = NGUITools.FindInParents<UIGrid>(UIGrid);

		grid.Reposition();
		grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

		SetAtlasTexture();

		// ユーザ情報を取得
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// Without user data, Init stops here: items are not hidden or refilled, and UnitBase is
		// not deactivated.
		if (userData == null) {
			return;
		}

        // Every cached item is hidden first, so CreateScrollItem can reuse them in list order.
        foreach(GameObject unit in cachedUnitObject.Keys)
        {
            unit.SetActive(false);
        }
		SortButton.SetActive(true);
		SwitchButton.SetActive(true);

		// ユニットリストデータを取得
		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitListModel == null) {
			return;
		}

		UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);

		// Example: a clip height of 500 and a cell height of 120 give ceil(4.17) = 5, so (5 + 1) *
		// 4 = 24 items are created.
		int limitShowHeight = (int)Math.Ceiling(panel.clipRange.w / grid.cellHeight);
		// +1をつけてスクロール時のちらつきをなくす
		int maxVisibleCount = (limitShowHeight + 1) * 4;
		wrapContent.maxVisibleCount = maxVisibleCount;

		int maxVisibleItemCount = wrapContent.maxVisibleCount;

		int scrollItemCount = unitListModel.VisibleLength;

		// maxCount is the visible unit count, so the wrap never asks for a realIndex beyond the
		// filtered list.
		wrapContent.maxCount = scrollItemCount;
		wrapContent.onInitializeItem = onInitializeScrollItem;

		// リストを作る
		int showCount = 0;
		// ソート済みのリストがdbに入っているはず
		for(int i = 0, length = unitListModel.unitList.Length; i < length; ++i)
		{
			// showCount counts only visible entries, matching the indexing of GetVisibleItem in
			// onInitializeScrollItem; at most maxVisibleItemCount items are built.
			if(!unitListModel.unitList[i].isVisible) continue;

			if(showCount >= maxVisibleItemCount) break;
			GameObject unit = CreateScrollItem();

			// wrapIndex is not read by onInitializeScrollItem, so -1 is passed.
			onInitializeScrollItem(unit, -1, showCount);

			++showCount;
		}

        // ユニットの長押し詳細情報ボタン等を初期化
        setUnitButtonEnabled(true);

        // Shows the length of the full unit list, invisible entries included, against
        // userData.maxUnit; the bracket codes are NGUI color markup.
        LabelUnit.text = string.Format("[ffd11b]{0}[-]/{1}", unitListModel.unitList.Length, userData.maxUnit);


		// Delayed one frame so that items activated or cloned above are laid out before the grid
		// repositions and the wrap restarts.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		{
			grid.Reposition();
			wrapContent.Restart();
		});

		// The template stays under the grid but hidden; CreateScrollItem never hands it out.
		UnitBase.SetActive(false);
	}

	public GameObject CreateScrollItem()
	{
		GameObject newObject = null;

		// 非表示のオブジェクトを再利用
        foreach (Transform c in UnitBase.transform.parent)
		{
			// Reuses the first inactive sibling other than the template. Those objects are already
			// cached, because they came from Awake or from an earlier clone.
			if (c.gameObject.activeSelf == false && c.gameObject != UnitBase) 
			{
				c.gameObject.SetActive(true);
				newObject = c.gameObject;
				break;
			}
		}

		// つくる
		if (newObject == null)
		{
			// New items are cloned from UnitBase under UIGrid and added to the caches, because the
			// filling and enable/disable steps only act on cached objects.
			newObject = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
			UnitBaseController newController = newObject.GetComponent<UnitBaseController>();
			cachedUnitController.Add(newController);
			cachedUnitObject.Add(newObject, newController);
		}

		return newObject;
	}

	/// <summary>
	/// Returnボタンを選択した際の動作
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// The camera is switched off before leaving; OnEnable switches it back on.
		NGUICamera.gameObject.SetActive(false);
		switch (UnitListProperties.Mode) {
		// Material selection goes back to the union page; every other mode goes to the home page.
		case UnitListProperties.UnitListMode.UnionMaterialSelect:
			Singleton<PageSwitchManager>.Instance.SwitchPage("unit_union_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitUnionPagePretask(), null);
			break;
		default:
			Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(false), null);
			break;
		}
	}

	/// <summary>
	/// 長押し検知時の動作
	/// </summary>
	/// <param name="sender"></param>
	public void OnLongPressWithSender(GameObject sender)
	{
		UnitBaseController ctrl = sender.GetComponent<UnitBaseController>();
		if(ctrl == null) return;
		
		// Item colliders and handlers are turned off so the list can't be tapped or dragged under
		// the detail view.
		setUnitButtonEnabled(false);
		
		UnitDetail.setParameter(ctrl.UnitModel, true);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
		UnitDetail.gameObject.SetActive(true);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// ユニットの詳細画面から戻る際の動作
	/// </summary>
	public void OnUnitDetailReturnButtonClicked()
	{
		// Reverses OnLongPressWithSender: items take input again, the detail view hides, and the
		// mask and footer layer go back to their defaults.
		setUnitButtonEnabled(true);
		setUnitLongPressEnabled(true);
		UnitDetail.gameObject.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// ユニットのボタンの有効・無効を切り替える
	/// </summary>
	/// <param name="buttonEnabled"></param>
	private void setUnitButtonEnabled(bool buttonEnabled)
	{
		// Switches the collider, the button message and the drag contents together, so items can
		// neither be tapped nor dragged while off.
		foreach (Transform c in UIGrid.transform)
		{
			BoxCollider collider = c.gameObject.GetComponent<BoxCollider>();
			if (collider != null) {
				collider.enabled = buttonEnabled;
			}

			UICustomButtonMessage button = c.gameObject.GetComponent<UICustomButtonMessage>();
			if (button != null) {
				button.enabled = buttonEnabled;
			}

			UIDragPanelContents contents = c.gameObject.GetComponent<UIDragPanelContents>();
			if (contents != null) {
				contents.enabled = buttonEnabled;
			}
		}
	}

	/// <summary>
	/// 切り替えボタンを選択した際の動作
	/// </summary>
	public void OnSwitchButtonClicked()
	{
		currentUnitShowTypeKey++;
		// Wraps the key. With three show types, key 2 becomes 3 and then wraps to 0.
		currentUnitShowTypeKey = NGUIMath.RepeatIndex(currentUnitShowTypeKey, UnitListProperties.LocalShowTypeArray.Length);

		// Cached controllers include hidden items, so reused items already carry the new show
		// type.
		foreach(UnitBaseController controller in cachedUnitController)
		{
			controller.showType = UnitListProperties.LocalShowTypeArray[currentUnitShowTypeKey];
			controller.Init();
		}
	}

	/// <summary>
	/// ソートボタンを選択した際の動作
	/// </summary>
	public void OnSortButtonClicked()
	{
		if (NGUICamera != null) NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		SortButton.GetComponent<BoxCollider>().enabled = false;
		{
			// The flag is stored in DataBase, and the model is created when none exists yet.
			UnitSortIndicatorModel indicator = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
			if(indicator == null)
			{
				indicator = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
			}

			indicator.unitSortIndicator = true;
			Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(indicator);
		}

		// Additional loading keeps this page underneath; footer events are muted while the sort
		// page is open.
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	public void ExecuteSortMessage(object param)
	{
		// param must be an int[] indexed by SortCategory values; any other type makes the cast
		// throw.
		int[] sortParams = (int[])param;

		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if(unitListModel != null)
		{
            UIUnitSortUtility.SortUnits(sortParams[(int)UnitSortIndicatorModel.SortCategory.SortCategory], sortParams[(int)UnitSortIndicatorModel.SortCategory.Ascend]);
			// 再初期化
			UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();
			if (wrapContent != null) {
				// The wrap's movement handling is removed before Init rebuilds the list from the
				// sorted data. A second Restart follows after one second, on top of the one-frame
				// Restart inside Init.
				wrapContent.RemoveOnMove();
				Init();
				Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, wrapContent.Restart);
			}
		}
	}

	/// <summary>
	/// 初期化の為のスクロールオブジェクト生成時処理
	/// wrapIndexがソートされた結果、実際の表示がどうなるようにするか、realIndexが結果どのデータを持つとよいか
	/// </summary>
	/// <param name="sender"></param>
    private void onInitializeScrollItem(GameObject sender, int wrapIndex, int realIndex)
	{
		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// A realIndex outside [0, VisibleLength) leaves the item unchanged, so wrap positions past
		// the end keep their old content.
		if(unitListModel == null || sender == null || realIndex < 0 || realIndex >= unitListModel.VisibleLength) return;

		// ユニットの情報を検索して同値化
		UnitBaseController unitBaseController;
		if(sender != null && cachedUnitObject.TryGetValue(sender, out unitBaseController))
		{
			UnitSimpleModel unitModel = unitListModel.GetVisibleItem(realIndex);
			setUnitParameter(unitBaseController, unitModel);
			sender.SetActive(true);
		}
	}

	/// <summary>
	/// スクロールオブジェクトへのパラメータ受け渡し
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="model"></param>
	private void setUnitParameter(UnitBaseController controller, UnitSimpleModel model)
	{
		if (controller == null || model == null) {
			return;
		}

		// Re-registers the tap handler on each fill, so it matches the current mode.
		RegisterUnitBaseButton(controller.gameObject);	// ボタン登録

		controller.UnitModel = model;
		controller.showType = UnitListProperties.LocalShowTypeArray[currentUnitShowTypeKey];
		controller.showParty = (UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionMaterialSelect) || (UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionBaseSelect);
		// isInMaterial and MaterialIdx are recomputed from SelectList, so a recycled item shows
		// its current selection state.
		controller.isInMaterial = UnitListProperties.SelectList.Contains(model);
		controller.MaterialIdx = UnitListProperties.SelectList.IndexOf(model) + 1;
		controller.SetLimitbreakable(false);
		controller.Init();
		EnableUnit(controller.gameObject);

		// Disable reasons are checked in order and the first match wins: base unit, in party,
		// leader, story unit. Limit-breakable is set only when none of them applies.
		if (UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionMaterialSelect)
		{
			if (UnitListProperties.SelectedModel.unitDataId == model.unitDataId)
			{
				DisableUnit(controller.gameObject, string.Format("選択不可{0}（ベースユニット）", Environment.NewLine));
			}
			else if (model.includeParty)
			{
				DisableUnit(controller.gameObject, string.Format("選択不可{0}（パーティ加入中）", Environment.NewLine));
				controller.showParty = true;
			}
			else if (model.isLeader == 1)
			{
				DisableUnit(controller.gameObject, string.Format("選択不可{0}（リーダー）", Environment.NewLine));
			}
			else if (model.unitMst.majorCharacter == 1)
			{
				DisableUnit(controller.gameObject, string.Format("選択不可{0}（ストーリー）", Environment.NewLine));
			}
			else if (UnitListProperties.SelectedModel.unitMst.unitUniqueId == model.unitMst.unitUniqueId && UnitListProperties.SelectedModel.limitBreakLevel + UnitListProperties.limitBreakNum < 4) 
			{
				controller.SetLimitbreakable(true);
			}
		}
		else if (UnitListProperties.Mode == UnitListProperties.UnitListMode.UnionBaseSelect)
		{
			// A base candidate is disabled only when it is fully maxed: extend levels sum to at
			// least the rarity limit, the super skill is absent (0) or at 10 or more, the esoteric
			// skill id is 0 or 99999 or its level is at 10 or more, and limitBreakLevel is at
			// least 4. Failing any one check leaves the unit selectable.
			if (model.extendHpLv + model.extendAttackLv + model.extendDefenseLv >= UnitUnionMstModel.getLimitLevel(model.unitMst.rarity)) 
			{
				if (model.unitMst.superSkillMstId == 0 || model.unitSuperSkillLevel >= 10) 
				{
					if (model.unitMst.esotericSkillMstId == 0 || model.unitMst.esotericSkillMstId == 99999 || model.unitEsotericSkillLevel >= 10) 
					{
						if (model.limitBreakLevel >= 4) 
						{
							DisableUnit(controller.gameObject, string.Format("選択不可{0}（統合限界です）", Environment.NewLine));
						}
					}
				}
			}
		}

		// タップを可能にし続けるためにオブジェクトに残ってしまっていたらオフにする
		controller.grayOutSprite.SetActive(false);
		controller.grayOutReason.text = string.Empty;

		controller.attachEvent = true;

		// ボタン
		controller.GetComponent<UIButtonColorCurve>().enabled = true;
	}

	/// <summary>
	/// ユニットの長押しイベントのオンオフ
	/// </summary>
	/// <param name="longPressEnabled"></param>
	private void setUnitLongPressEnabled(bool longPressEnabled)
	{
		foreach (Transform c in UIGrid.transform)
		{
			// Enabling points each item's long press at this page, so OnLongPressWithSender
			// receives it. Disabling resets the press, clears the targets and removes the tap
			// handler.
			LongPressTrigger longPressTrigger = c.gameObject.GetComponent<LongPressTrigger>();
			if (longPressEnabled) 
			{
				if (longPressTrigger != null
					&& !TutorialManager.IsFirstPartySelect()	// 見られたらまずいところは見られないように
				) {
					longPressTrigger.targets = new GameObject[] {gameObject};
				}
			} 
			else 
			{
				if (longPressTrigger != null) {
					longPressTrigger.ResetPress();
					longPressTrigger.DisconnectLongPress();
					longPressTrigger.targets = new GameObject[] {};

					UnregistUIButton(c.gameObject);
				}
			}
		}
	}

	private void EnableUnit(GameObject unit)
	{
		UnitBaseController ctrl;
		// Objects that are not in the cache are ignored. The push sound is set because DisableUnit
		// may have left the error sound on a reused item.
		if(cachedUnitObject.TryGetValue(unit, out ctrl))
		{
			ctrl.SetEnable();
			CustomUIPlaySound button_se = ctrl.GetComponent<CustomUIPlaySound>();
			if (button_se != null)
			{
				button_se.audioClip = Singleton<SoundManager>.Instance.GetSE("push01");
			}
		}
	}

	private void DisableUnit(GameObject unit, string message)
	{
		// The tap handler is removed first, so a disabled unit no longer reaches the mode handler;
		// a tap only plays the error sound.
		UnregistUIButton(unit);
		UnitBaseController ctrl;
		if(cachedUnitObject.TryGetValue(unit, out ctrl))
		{
			ctrl.SetDisable(message);
			CustomUIPlaySound button_se = ctrl.GetComponent<CustomUIPlaySound>();
			if (button_se != null)
			{
				button_se.audioClip = Singleton<SoundManager>.Instance.GetSE("error01");
			}
		}
	}
}
