/*
 * Drives a unit list page whose behaviour depends on the static PageSettings mode: default
 * browsing, summon results, materia selection, or choosing a unit for party editing. Init
 * registers the page buttons and derives the mode from page history and stored models. It then
 * fills recycled rows from SummonResultModel or UnitListModel, and finally wires taps on the
 * units. A unit tap leads, by mode, to the unit detail page, to confirm popups that call the
 * arm-materia or limit-break API, or back to a party edit page with an updated
 * PartyEditRuntimeModel. State travels between pages through models held in Singleton<DataBase>.
 * Input is blocked by switching the NGUI camera event mask and footer layer, and most closing
 * handlers restore the default mask and footer layer.
 */
using System.Collections;
using System.Collections.Generic;



using UnityEngine;



using System;



/// <summary>
/// PageSettings and sendType are static, so the mode chosen on one visit stays in force on later
/// visits until something assigns it again; Init re-derives the mode only when PageSettings is 0.
/// </summary>
public class UnitTopPageController : UIControllerBase
{
	
	
	// 編成画面情報
	[Serializable]
	public class PartySkillDetailGroup
	{
		// ユニット詳細戻るボタン
		public GameObject ReturnButton;
		
		// ユニット名
		public UILabel UnitName;
		
		// ユニットコスト
		public UILabel UnitCost;
		
		// ユニット魔法石
		public UILabel UnitMateria;
		
		// スペシャルスキル
		public UILabel UnitSpecialSkill;
		
		// 説明文
		public UILabel UnitSepcialSkillStatement;
		
		// リーダースキル
		public UILabel UnitLeaderSkill;
		
		// 説明文
		public UILabel UnitLeaderSkillStatement;
		
		// ユニットスキル1
		public UILabel UnitSkill1;
		
		// 説明文
		public UILabel UnitSkill1Statment;
		
		// ユニットスキル2
		public UILabel UnitSkill2;
		
		// 説明文
		public UILabel UnitSKill2Statment;
		
	}

	
	/// <summary>
	/// 表示切替ボタンで切り替える表示項目の順序
	/// </summary>
	public static UnitBaseController.ShowPropertyType[] DisplayProperties = new UnitBaseController.ShowPropertyType[] {
		UnitBaseController.ShowPropertyType.Name,
		UnitBaseController.ShowPropertyType.Lv,
		UnitBaseController.ShowPropertyType.Cost,
		UnitBaseController.ShowPropertyType.Hp,
		UnitBaseController.ShowPropertyType.Atk,
		UnitBaseController.ShowPropertyType.Def,
		UnitBaseController.ShowPropertyType.JobName,
		UnitBaseController.ShowPropertyType.TeamName,
		UnitBaseController.ShowPropertyType.Limitbreak
	};

	/// <summary>
	/// 現在の表示項目の位置（未設定なら負）
	/// </summary>
	private int currentShowTypeKey = -1;
	
	// 制限専用キーワード
	private const int TYPE_LIMIT = 1;
	
	private const int TYPE_RIZE = 2;
	
	// 初期設定
	public const int DEFAULT_SETTINGS = 0;

	// 召喚設定
	public const int SUMMON_SETTINGS = 1;

	// 魔法石設定
	public const int MATERIA_SETTINGS = 2;
	
	// ユニット選択画面
	public const int UNIT_SELECT_SETTINGS = 3;

	// ユニットBase
	public GameObject UnitBase;
	
	// ユニットラベル
	public UILabel LabelUnit;
	
	// 戻るボタン
	public GameObject ReturnButton;
	
	// 表示切替ボタン
	public GameObject SwitchButton;
	
	// 整列ボタン
	public GameObject SortButton;
	
	// ユニットGrid
	public GameObject UIGrid;
	
	// タイトル
	public UIGradientLabel ReturnButtonLabel;
	
	// 表示切替ボタンタイトル
	public UIGradientLabel SwitchButtonLabel;
	
	// 整列ボタンタイトル
	public UIGradientLabel SortButtonLabel;
	
	// 情報ポップアップ
	public GameObject InfoPopup;
	
	// 情報ポップアップ
	public GameObject InfoPopupBackButton;
	
	// 魔法石の画像
	public UITexture InfoPopupMaterialImgTexture;
	
	// 魔法石名
	public UILabel InfoPopupMaterialName;
	
	// 魔法石説明
	public UILabel InfoPopupMaterialDescription;
	
	// 確認ポップアップ1
	public GameObject Confirm1Popup;
	
	// はいボタン
	public GameObject Confirm1PopupOkButton;
	
	// いいえボタン
	public GameObject Confirm1PopupCancelButton;
	
	// 左の魔法石の画像
	public UITexture Confirm1PopupLeftImgTexture;
	
	// 左の魔法石
	public UILabel Confirm1PopupLeftTitle;
	
	// 左の魔法石説明
	public UILabel Confirm1PopupLeftExplain;
	
	// 右の魔法石の画像
	public UITexture Confirm1PopupRightImgTexture;
	
	// 右の魔法石
	public UILabel Confirm1PopupRightTitle;
	
	// 右の魔法石説明
	public UILabel Confirm1PopupRightExplain;
	
	// Confirm1PopupのBackgroundLayer
	public GameObject Confirm1PopupBackgroundLayer;
	
	// 確認ポップアップ2
	public GameObject Confirm2Popup;
	
	// OKボタン
	public GameObject Confirm2OkButton;
	
	
	// Cancelボタン
	public GameObject Confirm2CancelButton;
	
	// Cancelボタンラベル
	public UIGradientLabel Confirm2CancelLabel;
	
	//魔法石の画像
	public UITexture Confirm2ImgTexture;

	// 魔法石
	public UILabel Confirm2Title;

	// 魔法石説明
	public UILabel Confirm2Explain;
	
	// Confirm2PopupのBackgroundLayer
	public GameObject Confirm2PopupBackgroundLayer;
	
	// 確認ポップアップ3
	public GameObject Confirm3Popup;
	
	// はいボタン
	public GameObject Confirm3OkButton;
	
	// いいえボタン
	public GameObject Confirm3CancelButton;
	
	//突破素材の画像
	public UITexture Confirm3ImgTexture;

	// 突破素材
	public UILabel Confirm3Title;

	// 説明
	public UILabel Confirm3Explain;
		
	// Confirm3PopupのBackgroundLayer
	public GameObject Confirm3PopupBackgroundLayer;
	
	// 情報ポップアップ2
	public GameObject InfoPopup2;
	
	// ユニットBase
	public GameObject InfoPopup2UnitBase;
	
	// 限界突破回数
	public UILabel InfoPopup2LimitBreakLevel;
	
	// 最大レベル
	public UILabel InfoPopup2MaxLevel;
	
	// こうげき
	public UILabel InfoPopup2Attack;
	
	// 守り
	public UILabel InfoPopup2Defence;
	
	// HP
	public UILabel InfoPopup2Hp;
	
	// 「こうげき」と「かいふく」の出し分け用
	public UILabel LabelEvolutionStatusAttackHealTitle;
	
	// 情報ポップアップ2
	public GameObject InfoPopup2BackButton;

	// ユニット詳細ウィンドウのグループ
	public GameObject DetailGroupWindow;

	// 編成画面情報
	public PartySkillDetailGroup DetailGroup;

	// ユニット情報ポップアップ
	public GameObject ErrorPopup;

	// 文章
	public UILabel ErrorPopupExplain;

	// Okボタン
	public GameObject ErrorPopupButton;
	
	// 贈呈ユニットタップ時のポップアップのルート
	public GameObject UnitPresentPopup;
	
	// 贈呈ユニットタップ時のポップアップのユニット名
	public GameObject UnitPresentPopupUnitName;
	
	// 贈呈ユニットタップ時のポップアップのキャンセルボタン
	public GameObject UnitPresentPopupCancelButton;

	// タイトル変更の為の要素群
	public GameObject UnitTopTitle;
	/// <summary>
	/// Init shows this title in summon mode in place of UnitTopTitle; in every mode it turns one of
	/// the two on and the other off.
	/// </summary>
	public GameObject UnitSummonTitle;

	// 表示設定
	public static int PageSettings;

	// UI表示カメラ
	public Camera NGUICamera;

	// 送信種別
	public static int sendType = SEND_TYPE_DEFAULT;
	/// <summary>
	/// sendType starts at this value, and registerButtons hides ReturnButton whenever sendType
	/// still equals it.
	/// </summary>
	public const int SEND_TYPE_DEFAULT = 0;

	/// <summary>
	/// Read from the title label in Awake, before updateTitle can overwrite it in unit-select mode,
	/// so that other modes can put the original text back.
	/// </summary>
	private string defaultTitle;
	/// <summary>
	/// Same role as defaultTitle, for the hint label under the title.
	/// </summary>
	private string defaultTitleHint;

	// スクロール要素
	private List<UnitBaseController> cachedUnitController;		// ユニットリスト
	/// <summary>
	/// Maps each row object to its controller; onInitializeScrollItem, EnableUnit and DisableUnit
	/// only act on objects found here, so every row the page creates must be added to this map.
	/// </summary>
	private Dictionary<GameObject, UnitBaseController> cachedUnitObject;
	/// <summary>
	/// Taken from the grid in Awake; Init sets its counts and callback, and Restart re-lays the
	/// recycled rows after the list changes.
	/// </summary>
	private UIWrapContent wrapContent;							// スクロール要素（WrapContent）

	// 連投制限
	private bool unitButtonLock;
	
	// 送信インタラクション
	private bool isSendProcess;

	// ユニットデータ表示モード保持用
	private int currentUnitShowType;

	#region Unity Callbacks

	/// <summary>
	/// Runs once, before any Init. The template row and the row caches must exist here, because
	/// CreateScrollItem and Init rely on both.
	/// </summary>
	private void Awake()
	{
		// find UnitBase
		if (UnitBase.transform.parent == null) {
			// When the template is not under any parent, a copy is made under the grid and the
			// field is pointed at that copy. CreateScrollItem finds free rows by walking
			// UnitBase.transform.parent, so the template must live beside the rows.
			UnitBase = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
		}

		// The titles are read through fixed child names, so renaming Label_title or Label_Hint in
		// the scene breaks this lookup and the one in updateTitle.
		defaultTitle = UnitTopTitle.transform.Find("Label_title").GetComponent<UIGradientLabel>().text;
		defaultTitleHint = UnitTopTitle.transform.Find("Label_Hint").GetComponent<UILabel>().text;
		cachedUnitController = new List<UnitBaseController> ();
		cachedUnitObject = new Dictionary<GameObject, UnitBaseController>();
		// The items under the grid at this point are cached here; CreateScrollItem caches the ones
		// it adds later.
		foreach (UnitBaseController controller in UIGrid.GetComponentsInChildren<UnitBaseController>()) {
			// The list and the map both hold every row, including the template copy when it
			// carries a UnitBaseController.
			this.cachedUnitController.Add (controller);
			this.cachedUnitObject.Add (controller.gameObject, controller);
		}

		// The same component is fetched again by ExecuteSortMessage; both refer to the grid's wrap
		// content.
		wrapContent = UIGrid.GetComponent<UIWrapContent>();
	}
	
	/// <summary>
	/// OnEnable() closure
	/// </summary>
	void OnEnable ()
	{
		// The UI camera is switched on each time the page is enabled, since other pages may have
		// left it off.
		NGUICamera.gameObject.SetActive(true);
		
		// ユニット詳細を表示するウィンドウが表示されている場合は閉じる
		if (DetailGroupWindow.activeSelf) {
			// Closing the detail window this way also re-enables the row colliders and restores
			// the camera mask and footer layer that a long press had turned off.
			OnUnitDetailReturnButtonClicked();
		}
		
		// OnUnitButtonClicked and OnCurrentUnitClicked leave isSendProcess set to true once they
		// switch pages, so re-entering the page must clear both flags or every later unit tap
		// would be ignored.
		unitButtonLock = false;
		isSendProcess = false;
	}
	
	/// <summary>
	/// Picks one of three sets of button wiring. The material tutorial step wires only the info
	/// back button and the confirm OK button. The first party-select tutorial greys out and
	/// unregisters the switch, sort and return buttons. Every other case registers the normal
	/// handlers for all page and popup buttons. The material tutorial is checked first, so it wins
	/// when both tutorial conditions hold.
	/// </summary>
	private void registerButtons()
	{
		// PeekHistory is compared by substring, so any history entry containing
		// tutorial_overlay_page counts as the tutorial overlay.
		string peekHistory = PageRoot.PeekHistory();
		if (peekHistory != null && peekHistory.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial())
		{
			if (InfoPopupBackButton != null) {
				RegistUIButton(
					InfoPopupBackButton, 
					"OnReturnButtonClickedTutorialMaterial", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			if (Confirm1PopupOkButton != null) {
				RegistUIButton(
					Confirm2OkButton,
					"OnConfirm2OkButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
		}
		else if (TutorialManager.IsFirstPartySelect())
		{
			// The tutorial step id is set before the controls are locked; Init later sets it again
			// before it opens the overlay page.
			TutorialManager.ppt_id = 215;
			
			// Repeats the template check from Awake, so the template has a parent even on this
			// path.
			if (UnitBase.transform.parent == null) {
				UnitBase = NGUITools.AddChild(UIGrid.gameObject, UnitBase);
			}

			// Only buttons that are currently active get locked. Init calls this method before it
			// sets the buttons' visibility for the mode, so the state left by the previous Init or
			// by the scene is the one that decides.
			if (SwitchButton != null && SwitchButton.activeSelf) {
				UnregistUIButton(SwitchButton);
				// Grey sprite and label show that the button is disabled; the normal branch sets
				// the sprite back to white when it registers the button again.
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.gray;
				SwitchButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
			if (SortButton != null && SortButton.activeSelf) {
				UnregistUIButton(SortButton);
				SortButton.GetComponentInChildren<UISprite>().color = Color.gray;
				SortButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
			if (ReturnButton != null) {
				UnregistUIButton(ReturnButton);
				ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
				ReturnButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			}
		}
		else
		{
			// The button is hidden here but still registered below, so the handler is in place if
			// Init later shows the button again for the mode.
			if (sendType == SEND_TYPE_DEFAULT) {
				ReturnButton.SetActive(false);
			}
			if (ReturnButton != null) {
				RegistUIButton(
					ReturnButton, 
					"OnReturnButtonClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			// Registration depends on visibility, for the reason noted in the tutorial branch:
			// Init sets visibility only after this method has run.
			if (SwitchButton != null && SwitchButton.activeSelf) {
				RegistUIButton(
					SwitchButton, 
					"OnSwitchButtonClicked", 
					UIButtonMessage.Trigger.OnClick,
					0f);
				
				// Undoes the grey tint left by the party-select tutorial branch; the label colour
				// is not reset here.
				SwitchButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
			
			if (SortButton != null && SortButton.activeSelf) {
				RegistUIButton(
					SortButton, 
					"OnSortButtonClicked", 
					UIButtonMessage.Trigger.OnClick,
					0.5f);
				
				SortButton.GetComponentInChildren<UISprite>().color = Color.white;
			}
			
			if (InfoPopupBackButton != null) {
				RegistUIButton(
					InfoPopupBackButton, 
					"OnInfoPopupBackButtonClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			if (Confirm1PopupOkButton != null) {
				RegistUIButton(
					Confirm1PopupOkButton,
					"OnConfirm1PopupOkButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm1PopupCancelButton != null) {
				RegistUIButton(
					Confirm1PopupCancelButton,
					"OnConfirm1PopupCancelButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm1PopupBackgroundLayer != null) {
				RegistUIButton(
					Confirm1PopupBackgroundLayer, 
					"OnConfirm1PopupBackgroundLayerClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			if (Confirm2OkButton != null) {
				RegistUIButton(
					Confirm2OkButton,
					"OnConfirm2OkButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm2CancelButton != null) {
				RegistUIButton(
					Confirm2CancelButton,
					"OnConfirm2CancelButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm2PopupBackgroundLayer != null) {
				RegistUIButton(
					Confirm2PopupBackgroundLayer, 
					"OnConfirm2PopupBackgroundLayerClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			if (UnitPresentPopupCancelButton != null) {
				RegistUIButton(
					UnitPresentPopupCancelButton,
					"OnUnitPresentPopupCancelButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm3PopupBackgroundLayer != null) {
				RegistUIButton(
					Confirm3PopupBackgroundLayer, 
					"OnConfirm3PopupBackgroundLayerClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			if (Confirm3OkButton != null) {
				RegistUIButton(
					Confirm3OkButton,
					"OnConfirm3OkButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (Confirm3CancelButton != null) {
				RegistUIButton(
					Confirm3CancelButton,
					"OnConfirm3CancelButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
			
			if (InfoPopup2BackButton != null) {
				RegistUIButton(
					InfoPopup2BackButton, 
					"OnInfoPopup2BackButtonClicked", 
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
			}
			
			// ユニット詳細を表示するウィンドウ
			if (DetailGroup.ReturnButton != null)
			{
				RegistUIButton(
					DetailGroup.ReturnButton,
					"OnUnitDetailReturnButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f);
			}
		}
	}
	
	/// <summary>
	/// Wires the tap handler of each unit row according to its state. Unit-select mode and the
	/// party-select tutorial return at once, because setUnitParameter already calls EnableUnit or
	/// DisableUnit for each row while it fills them.
	/// </summary>
	private void registerUnitButtons()
	{
		// ユニット一覧の生成時、別途行っている為ここでは処理しない
		if (TutorialManager.IsFirstPartySelect() || UnitTopPageController.PageSettings == UNIT_SELECT_SETTINGS) {
			return;
		}

		// Walks every child of the grid, inactive rows and the hidden template copy included, so
		// each one is enabled and then given a handler or stripped of it.
		foreach (Transform buttonObject in UIGrid.transform)
		{
			UnitBaseController unitBaseController = buttonObject.gameObject.GetComponent<UnitBaseController>();
			unitBaseController.SetEnable();
			
			// 贈呈ユニットの場合
			if (unitBaseController.isInPresent)
			{
				// Units still held as presents open the present popup instead of the detail flow,
				// and skip every other check.
				RegistUIButton(
					buttonObject.gameObject, 
					"OnPresentUnitButtonClicked", 
					UIButtonMessage.Trigger.OnClick,
					0.5f);
				
				continue;
			}
			
			string peekHistory = PageRoot.PeekHistory();
			// During the material tutorial only units with the two ids checked below can be
			// tapped. The drag panel is disabled so that the list cannot be scrolled away from the
			// unit moved to the front.
			if (peekHistory != null && peekHistory.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial())
			{
				// チュートリアルONの時はタミルを強制的にタップ可能状態にする
				if (unitBaseController.UnitModel != null) {
					// タミル/おとも
					if (unitBaseController.UnitModel.unitMstId == 50001 || unitBaseController.UnitModel.unitMstId == 50002)
					{
						RegistUIButton(
							buttonObject.gameObject, 
							"OnUnitDetailButtonClicked", 
							UIButtonMessage.Trigger.OnClick,
							0.5f);
					}
					else
					{
						UnregistUIButton(buttonObject.gameObject);
					}
				} else {
					UnregistUIButton(buttonObject.gameObject);
				}
				
				// The drag panel is looked up on the grid's parent; this is the same object whose
				// position Init resets.
				UIDraggablePanel contents = UIGrid.transform.parent.GetComponent<UIDraggablePanel>();
				contents.enabled = false;
			}
			// タッチ判定が有効なユニットのみボタンを有効にする
			else if (unitBaseController.attachEvent)
			{
				// Rows that accept touch are registered after a delay by the coroutine, not at
				// once.
				StartCoroutine(RegisterUnitBaseButton(buttonObject.gameObject));
			}
			else
			{
				// Rows with attachEvent false lose any handler registered earlier, for example on
				// a previous Init.
				UnregistUIButton(buttonObject.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Waits one second before it registers the detail handler, so taps made in that first second
	/// after filling the list do nothing. setUnitParameter also starts this coroutine for
	/// materia-mode rows.
	/// </summary>
	private IEnumerator RegisterUnitBaseButton(GameObject button)
	{
		yield return new WaitForSeconds(1.0f);
		RegistUIButton(
			button, 
			"OnUnitDetailButtonClicked", 
			UIButtonMessage.Trigger.OnClick,
			0.5f);
	}
	
	/// <summary>
	/// ポップアップ表示中のカメラ＆フッターのイベント受取無効化
	/// フッターをタップすると予期しない演出が複数可動するのを防ぐため、フッターも無効化している
	/// </summary>
	void Update()
	{
		// The sort button collider is enabled only while the camera mask is exactly the default
		// layer. Any popup mask, or LAYER_NONE set by OnSortButtonClicked, keeps the button dead
		// until a handler restores the default mask.
		if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT)) {
			SortButton.GetComponent<BoxCollider>().enabled = true;
		} else {
			SortButton.GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	/// <summary>
	/// 無効化時にユニットのイベントを解除する
	/// </summary>
	public void OnDisable()
	{
		// Long-press targets are cleared and every row handler is removed, so Init must run again
		// to wire the rows after the page is re-enabled.
		disableUnitLongPress();
		foreach (Transform buttonObject in UIGrid.transform)
		{
			UnregistUIButton(buttonObject.gameObject);
		}
	}
	
	#endregion
	
	#region UI Control

	/// <summary>
	/// 更新開始処理。
	/// </summary>
	public void Init()
	{
		// ボタン登録
		registerButtons();

		// リサイズ＆調整を実施する
		UIGrid grid = NGUITools.FindInParents<UIGrid>(UIGrid);
		// Init runs in this order: register the page buttons, lay out the grid, choose the mode,
		// hide the cached rows, show the buttons for the mode, fill the rows, queue a reposition
		// for the next frame, wire the unit taps, then set the title. ExecuteSortMessage calls it
		// again after sorting, so each step must be safe to repeat.
		grid.Reposition();
		(grid.transform.parent.gameObject).GetComponent<UIDraggablePanel>().ResetPosition();

		// テクスチャを操作する
		SetAtlasTexture();
		
		// トレーニング
		if (TutorialManager.IsFirstPartySelect())
		{
			// In the party-select tutorial the overlay page is loaded additively on top, with its
			// step id set first.
			TutorialManager.ppt_id = 9218;
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
		}
		
		string peekHistory = PageRoot.PeekHistory();
		
		// 召喚系
		string tmpSetting = PageRoot.PeekHistory();
		// The mode is derived only when it is still 0, the default. Coming from the summon effect
		// page sets it to 1, so for example a history ending in "summon_effect" yields summon
		// mode.
		if (PageSettings == 0) {
			if (peekHistory != null && peekHistory.Contains("summon_effect")) {
				PageSettings = 1;
			}
			
			// ユニット詳細から戻る場合の対応
			UnitSelectedModel selectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			// Returning from the unit detail page after opening it from a summon result restores
			// summon mode, because the detail flow stored fromSummon true.
			if (selectedModel != null && selectedModel.fromSummon && peekHistory == "unit_detail_page") {
				PageSettings = 1;
			}
			
			// ユニット売却から戻る場合の対応
			UnitTopPageParamModel param = Singleton<DataBase>.Instance.GetModel<UnitTopPageParamModel>();
			if (param != null && param.isSummon && peekHistory == "unit_sale_page") {
				// The flag is cleared and stored back before the mode is set, so only the first
				// return from the sale page after a summon falls back into summon mode.
				param.isSummon = false;
				Singleton<DataBase>.Instance.SetModel<UnitTopPageParamModel>(param);
				PageSettings = 1;
			}
		}

		// ダミーは作成しない
		if (UnitBase == null) {
			// Without a template no rows can be made, so Init stops before touching the list, the
			// title or the unit buttons.
			return;
		}
		
		// ユーザー情報取得
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if (userData == null) {
			return;
		}

		// 非表示にする
		foreach (GameObject obj in cachedUnitObject.Keys)
		{
			// Every cached row is hidden first, so that CreateScrollItem sees them as free and
			// hands them out again in sibling order.
			obj.SetActive(false);
		}

		// 設定によって表示分け
		switch (PageSettings)
		{
		// Summon results cannot be sorted or switched, so those buttons are hidden and only the
		// return button stays.
		case SUMMON_SETTINGS:
			UnitTopTitle.SetActive(false);
			UnitSummonTitle.SetActive(true);
			SortButton.SetActive(false);
			SwitchButton.SetActive(false);
			ReturnButton.SetActive(true);
			break;

		case MATERIA_SETTINGS:
		case UNIT_SELECT_SETTINGS:
			UnitTopTitle.SetActive(true);
			UnitSummonTitle.SetActive(false);
			SortButton.SetActive (true);
			SwitchButton.SetActive (true);
			ReturnButton.SetActive(true);
			break;

		default:
			UnitTopTitle.SetActive(true);
			UnitSummonTitle.SetActive(false);
			SortButton.SetActive (true);
			SwitchButton.SetActive (true);
			
			// 戻るボタンを表示しなければいけないパターンの時
			PageHistoryRuntimeModel pageHistoryRuntimeModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
			// In default mode the return button is shown only when the page was opened from
			// home_page.
			if (pageHistoryRuntimeModel != null && pageHistoryRuntimeModel.fromPage == "home_page") {
				ReturnButton.SetActive(true);
			} else {
				ReturnButton.SetActive(false);
			}
			break;
		}

		// 表示数の初期化
		wrapContent.maxCount = 0;

		// Summon mode builds one row per result with no virtual scrolling; the rows carry
		// UnitMstModel and not UnitModel.
		if (PageSettings == SUMMON_SETTINGS)
		{
			// With no summon result stored, Init returns before the next-frame reposition, the
			// tutorial step, the unit button wiring and the title update.
			SummonResultModel summonResultModel = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
			if (summonResultModel == null) {
				return;
			}
			
			for (int i = 0, max = summonResultModel.summonResultUnitList.Length; i < max; i ++)
			{
				// プレファブ作成を行う
				GameObject tmpObjects = CreateScrollItem();

				// もし受け取れなかったらnullが存在
				if (tmpObjects != null)
				{
					// ユニットコントローラー取得
					UnitBaseController tmpController = tmpObjects.GetComponent<UnitBaseController>();
					
					// ユニット画像を変更する
					if (tmpController != null) {
						// 更新モデルを張替える
						tmpController.UnitMstModel = summonResultModel.summonResultUnitList[i];
						// The row is set up as an owned, unsold unit and redrawn before its
						// grey-out is cleared, so the summon view never shows a blocked row.
						tmpController.isSold = false;
						tmpController.Init();
						tmpController.grayOutSprite.SetActive(false);
						tmpController.grayOutReason.text = string.Empty;
						
						// タッチ判定を有効
						tmpController.attachEvent = true;
						tmpController.GetComponent<UIButtonColorCurve>().enabled = true;
					}
					// name 変更
					tmpObjects.name = tmpObjects.name + i;

					// 反映
					tmpObjects.SetActive(true);
				}
			}
		} else {
			
			UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
			if (unitListModel == null) {
				return;
			}
			
			// チュートリアルの魔法石選択だったら、タミルを先頭にする
			if (peekHistory != null && peekHistory.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial())
			{
				// Moves the first unit with either tutorial id to the front and keeps the others
				// in their order. For example, [A, B, T, C] with T at index 2 becomes [T, A, B,
				// C]. When no id matches, tamilIndex stays 0 and the order does not change.
				int tamilIndex = 0;
				for (int i = 0, max = unitListModel.unitList.Length; i < max; ++i)
				{
					if (unitListModel.unitList[i].unitMstId == 50001 || unitListModel.unitList[i].unitMstId == 50002) {
						tamilIndex = i;
						break;
					}
				}
				
				// The new array has the same length as the old one; with one unit moved to slot 0,
				// the remaining units fill slots 1 onward, one each.
				UnitSimpleModel[] units = new UnitSimpleModel[unitListModel.unitList.Length];
				units[0] = unitListModel.unitList[tamilIndex];
				
				int idx = 1;
				for (int i = 0, max = unitListModel.unitList.Length; i < max; ++i)
				{
					if (i != tamilIndex) {
						units[idx] = unitListModel.unitList[i];
						idx ++;
					}
				}
				
				// The reordered array replaces the model's list, so later reads of this
				// UnitListModel see the tutorial order.
				unitListModel.unitList = units;
			}
			
			// 高速化のため必要な分だけを有効にする
			UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(UIGrid);
			// Rows are created only for what the clip area can show plus a margin: (ceil(clip
			// height / cell height) + 1) * 4. For example, a height of 800 with cells of 180 gives
			// ceil(4.44) = 5, plus 1 is 6, times 4 is 24 rows. NGUI stores the clip height in
			// clipRange.w.
			var maxVisibleCount = ((int)System.Math.Ceiling(parentPanel.clipRange.w / grid.cellHeight) + 1) * 4;
			wrapContent.maxVisibleCount = maxVisibleCount;
			// The wrap content's value is read back, so the loop below uses whatever limit the
			// component settled on.
			int localMaxVisibleCount = wrapContent.maxVisibleCount;
			// The total is the count of visible units, not the array length, because hidden
			// entries never get a row.
			wrapContent.maxCount = unitListModel.VisibleLength;
			
			// Recycled rows are refilled through this callback as the list scrolls, using the same
			// path as the initial fill below.
			wrapContent.onInitializeItem = onInitializeScrollItem;
			var count = 0;
			// The loop counts only visible units, and count is the visible position passed to
			// GetVisibleItem. For example, [shown, hidden, shown] maps count 0 to index 0 and
			// count 1 to index 2. It stops after localMaxVisibleCount rows.
			for (var i = 0; i < unitListModel.unitList.Length; ++i)
			{
				if (unitListModel.unitList[i].isVisible == false) {
					continue;
				}

				if (count >= localMaxVisibleCount) {
					break;
				}
				
				var go = CreateScrollItem();
				if (go != null) {
					// The middle argument is ignored by onInitializeScrollItem, which reads only
					// the visible position.
					onInitializeScrollItem(go, -1, count);	// -1は利用しないので適当に
				}
				count++;
			}
			
			// ユニット選択：長押しイベントを有効にする
			if (UnitTopPageController.PageSettings == UNIT_SELECT_SETTINGS) {
				// Long press opens the unit detail window, and is turned on here only in
				// unit-select mode.
				enableUnitLongPress();
			}
			
			// The count includes hidden units and is shown in colour markup against the user's
			// maxUnit, for example "[ffd11b]87[-]/120".
			LabelUnit.text = String.Format("[ffd11b]{0}[-]/{1}", unitListModel.unitList.Length, userData.maxUnit);
		}

		// Reposition and Restart wait one frame so that the rows just activated are laid out
		// before the wrap content measures them.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(()=>
		{
				// UIのレイアウト再調整
				grid.Reposition();
				
				// スクロールの初期化を実施する
				wrapContent.Restart();
		});
		
		// ベースは表示しない
		UnitBase.SetActive(false);
		
		// チュートリアルステップ1-102
		// 最強リストでの魔法石選択
		if (peekHistory != null && peekHistory.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial())
		{
			// The mode is forced to materia only after the rows were filled, so the row setup
			// above used the mode that was in force before this point.
			PageSettings = MATERIA_SETTINGS;
			
			TutorialManager.ppt_id = 420;
			Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
			
			// Footer events are cut and the footer is moved to the default layer while the
			// tutorial overlay guides the tap.
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, true);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		}
		
		// Runs after the rows exist, because it walks the grid's children to attach handlers.
		registerUnitButtons();
		
		// Runs last, so the title matches the mode that the tutorial block may just have set.
		updateTitle();
	}

	/// <summary>
	/// タイトルを置き換える
	/// </summary>
	void updateTitle()
	{
		// The labels are looked up by name on each call. Unit-select mode writes fixed texts, and
		// every other mode puts back the texts captured in Awake.
		UIGradientLabel titleLabel = UnitTopTitle.transform.Find("Label_title").GetComponent<UIGradientLabel>();
		UILabel titleHintLabel = UnitTopTitle.transform.Find("Label_Hint").GetComponent<UILabel>();

		switch(PageSettings)
		{
		case UNIT_SELECT_SETTINGS:
			titleLabel.text = "ユニット選択";
            titleHintLabel.text = "変更するユニットを選択します";
			break;
		default:
			titleLabel.text = defaultTitle;
            titleHintLabel.text = defaultTitleHint;
			break;
		}
	}
	
	/// <summary>
	/// スクロールリストに使用する初期コンポーネントを構築する
	/// </summary>
	public GameObject CreateScrollItem()
	{
		// Hands out the first inactive sibling of the template, skipping the template itself, and
		// activates it. This works only because Init hides all cached rows before the fill.
		GameObject tmpObject = null;
		foreach (Transform searchObject in UnitBase.transform.parent)
		{
			if (!searchObject.gameObject.activeSelf && searchObject.gameObject != UnitBase) {
				searchObject.gameObject.SetActive(true);
				tmpObject = searchObject.gameObject;
				break;
			}
		}
		
		if (tmpObject == null)
		{
			// Nothing free, so a new copy of the template is added under the same parent and cached,
			// because onInitializeScrollItem fills only cached objects.
			tmpObject = NGUITools.AddChild(UnitBase.transform.parent.gameObject, UnitBase);
			UnitBaseController tmpController = tmpObject.GetComponent<UnitBaseController>();
			cachedUnitController.Add(tmpController);
			cachedUnitObject.Add(tmpObject, tmpController);
		}

		return tmpObject;
	}

	/// <summary>
	/// 戻るボタンを押下した時のイベント
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// Chooses the return target from the mode; in default mode no branch matches and the tap
		// does nothing.
		PageHistoryRuntimeModel pageHistoryRuntimeModel = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
		
		// 1 is SUMMON_SETTINGS, so summon mode returns to the summon top page with a fresh
		// pretask.
		if (PageSettings == 1)
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"summon_top_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				new SummonTopPagePretask(null, false));
		}
		else if (PageSettings == MATERIA_SETTINGS)
		{
			MaterialSelectedModel selectedMaterial = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
			// For a type 1 material the item list opens with pretask arguments (2, 0); for any
			// other type, or when no material is stored, it opens with (1, 0).
			if (selectedMaterial != null && selectedMaterial.selectedMaterialData != null && selectedMaterial.selectedMaterialData.type == 1)
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"item_list_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Clean,
					new ItemListPagePretask(2, 0)
				);
			}
			else
			{
				Singleton<PageSwitchManager>.Instance.SwitchPage(
					"item_list_page",
					PageSwitchManager.Effect.Loading,
					PageSwitchManager.LoadType.Clean,
					new ItemListPagePretask(1, 0)
				);
			}
		}
		else if (PageSettings == UNIT_SELECT_SETTINGS) {
			// Unit-select mode goes back with LoadType.Normal and not Clean, unlike the other
			// return paths.
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"party_edit_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Normal,
				new PartyEditPagePretask(1, false)
				);
		}
	}
	
	// チュートリアルの魔法石取り付けの前の戻るボタン
	// 魔法石を装備ステップを終了する
	public void OnReturnButtonClickedTutorialMaterial()
	{
		// Ends the material tutorial step without equipping: the popup and the pointing hand are
		// hidden, then the FirstMaterialEnd status is sent. The overlay is reset only when that
		// request finishes.
		InfoPopup.SetActive(false);
		
		TutorialOverlayPageController overlayController = FindObjectOfType(typeof(TutorialOverlayPageController)) as TutorialOverlayPageController;
		overlayController.HandActiveFalse();
		
		TutorialManager.SetTutorialStatus(
			TutorialManager.TutorialStatus.FirstMaterialEnd, 
			(api) => { 
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, ()=> {
					if (overlayController != null) {
						overlayController.Reset();
					}
				}, PageSwitchManager.Effect.None);
			}
		);
	}
	
	/// <summary>
	/// ユニットのボタン押下処理。
	/// </summary>
	public void OnUnitDetailButtonClicked(GameObject sender)
	{
		// The selected unit is stored before any branch, because the detail page and both materia
		// requests read it from the DataBase. Summon rows are stored by their master model, and
		// all other rows by their unit model.
		UnitSelectedModel param = ScriptableObject.CreateInstance<UnitSelectedModel>();
		param.unit = sender;
		param.senderObjectName = sender.name.ToString();
		if (UnitTopPageController.PageSettings == SUMMON_SETTINGS) {
			param.unitMstModel = sender.GetComponent<UnitBaseController>().UnitMstModel;
			param.fromSummon = true;
		} else {
			param.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
			param.fromSummon = false;
		}
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(param);

		// 素材選択
		if (UnitTopPageController.PageSettings == MATERIA_SETTINGS)
		{
			// Materia mode expects a MaterialSelectedModel with selectedMaterialData set. The info
			// popup is filled now but shown only after a successful equip, in
			// OnReceiveArmMateriaResult.
			MaterialSelectedModel materialData = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
			
			Texture2D texture = null;
			texture = getMaterialTexture(materialData.selectedMaterialData.img);
			if (texture != null) {
				InfoPopupMaterialImgTexture.mainTexture = texture;
			}
			InfoPopupMaterialName.text = materialData.selectedMaterialData.name;
			InfoPopupMaterialDescription.text = materialData.selectedMaterialData.description;
			
			// 限界突破素材
			if (materialData.selectedMaterialData.type == 1)
			{
				// The OK collider is re-enabled each time the limit-break confirm opens, because
				// RequestLimitBreakWithMateria disables it on send.
				Confirm3OkButton.GetComponent<BoxCollider>().enabled = true;
				texture = getMaterialTexture(materialData.selectedMaterialData.img);
				if (texture != null) {
					Confirm3ImgTexture.mainTexture = texture;
				}
				Confirm3Title.text = materialData.selectedMaterialData.name;
				Confirm3Explain.text = materialData.selectedMaterialData.description;
				Confirm3Popup.SetActive(true);
			}
			// 魔法石
			else if (materialData.selectedMaterialData.type == 2)
			{
				// 装備中の魔法石がある場合は入れ替えの確認
				if (param.unitModel.materia > 0) {
					texture = getMaterialTexture(param.unitModel.materiaMst.img);
					if (texture != null) {
						Confirm1PopupLeftImgTexture.mainTexture = texture;
					}
					Confirm1PopupLeftExplain.GetComponent<UILabel>().text = param.unitModel.materiaMst.description;

					texture = getMaterialTexture(materialData.selectedMaterialData.img);
					if (texture != null) {
						Confirm1PopupRightImgTexture.mainTexture = texture;
					}
					Confirm1PopupRightExplain.GetComponent<UILabel>().text = materialData.selectedMaterialData.description;

					Confirm1Popup.SetActive(true);
				}
				else
				{
					// At tutorial step 420 during the first material step, cancel is unregistered
					// and the step moves to 421 before the overlay is reset. OnArmMateriaFinish
					// later adds one to the step.
					if (TutorialManager.ppt_id == 420) {
						if (TutorialManager.IsFirstMaterial()) {
							UnregistUIButton(this.Confirm2CancelButton);
							TutorialManager.ppt_id = 421;
							
							TutorialOverlayPageController overlayController = FindObjectOfType(typeof(TutorialOverlayPageController)) as TutorialOverlayPageController;
							if (overlayController != null) {
								overlayController.Reset();
							}
						}
					}
					
					texture = getMaterialTexture(materialData.selectedMaterialData.img);
					if (texture != null) {
						Confirm2ImgTexture.mainTexture = texture;
					}
					Confirm2Title.GetComponent<UILabel>().text = materialData.selectedMaterialData.name;
					Confirm2Explain.GetComponent<UILabel>().text = materialData.selectedMaterialData.description;
					
					Confirm2Popup.SetActive(true);
					
					// The cancel button is tinted grey in the tutorial and white otherwise, so the
					// tint left from a tutorial run does not carry over.
					if (TutorialManager.IsFirstMaterial()) {
						Confirm2CancelButton.GetComponentInChildren<UISprite>().color = Color.gray;
						Confirm2CancelLabel.color = Color.gray;
					}else{
						Confirm2CancelButton.GetComponentInChildren<UISprite>().color = Color.white;
						Confirm2CancelLabel.color = Color.white;
					}
				}
			}
			
			if (NGUICamera != null) {
				// Only objects on the popup layer receive taps while a confirm is open; this layer
				// is looked up by name, where other handlers use the Config constant.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
			}
			
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			// Materia mode never leaves the page here; the confirm popups carry the flow forward.
			return;
		}
		else if(UnitTopPageController.PageSettings == SUMMON_SETTINGS)
		{
			// The detail parameters are reused when present, and only returnTo is overwritten, so
			// the detail page comes back to the summon top page.
			UnitDetailPageParamModel detailParam = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
			if(detailParam == null)
			{
				detailParam = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
			}
			detailParam.returnTo = PageName.summon_top_page;
			Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(detailParam);
			Singleton<PageSwitchManager>.Instance.SwitchPage (
				"unit_detail_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				new UnitDetailPretask(UnitTopPageController.PageSettings.Equals(1)));
		}
		else
		{
            
			// Default and unit-select taps open the detail page with a default pretask; the
			// selected unit is already stored above.
			Singleton<PageSwitchManager>.Instance.SwitchPage (
				"unit_detail_page",
				PageSwitchManager.Effect.Loading,
				PageSwitchManager.LoadType.Clean,
				new UnitDetailPretask());
		}
	}
	
	/// <summary>
	/// 贈呈ユニット時のポップアップを表示する。
	/// </summary>
	public void OnPresentUnitButtonClicked(GameObject sender)
	{
		// Shows the unit's name in the present popup and limits input to the popup layer while the
		// footer is moved off its own layer.
		UnitBaseController baseController = sender.GetComponent<UnitBaseController>();
		UnitPresentPopupUnitName.GetComponent<UILabel>().text = baseController.Name;
		
		UnitPresentPopup.SetActive(true);
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	/// <summary>
	/// 贈呈ユニット時のポップアップを閉じる。
	/// </summary>
	public void OnUnitPresentPopupCancelButtonClicked(GameObject sender)
	{
		// Reverses OnPresentUnitButtonClicked: the popup is hidden and the default camera mask and
		// footer layer are restored.
		UnitPresentPopup.SetActive(false);
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// 長押しでのイベント。
	/// </summary>
	public void OnLongPressWithSender(GameObject sender)
	{		
		// A sender without a unit controller is ignored before any input is blocked.
		UnitBaseController controller = sender.GetComponent<UnitBaseController>();
		if (controller == null) {
			return;
		}
		
		// UI操作停止処理
		if (NGUICamera != null) {
			// All input is blocked while the request runs; OnReceiveEntireUnitInfo or
			// OnUnitDetailReturnButtonClicked sets the mask again.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}

		// フッター操作を無効にする
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		// コライダーを無効化し、すべてのタッチ操作を無効にする
		foreach (Transform objectItem in UIGrid.transform)
		{
			// The colliders, button messages and drag contents of every row are switched off, so
			// no row reacts until OnUnitDetailReturnButtonClicked turns them back on.
			BoxCollider boxCollider = objectItem.gameObject.GetComponent<BoxCollider>();
			if (boxCollider != null) {
				boxCollider.enabled = false;
			}
			
			UICustomButtonMessage buttonMessage = objectItem.gameObject.GetComponent<UICustomButtonMessage>();
			if(buttonMessage != null)
			{
				buttonMessage.enabled = false;
			}
			
			UIDragPanelContents panelContents = objectItem.gameObject.GetComponent<UIDragPanelContents>();
			if (panelContents != null) {
				panelContents.enabled = false;
			}
		}
		
		// 詳細情報を取得する
		MsgPackDataAPI req = MsgPackDataAPI.CreateConnection<EntireUnitRes>(
			"/unit/get_entire_unit?unit_data_id=" + controller.UnitModel.unitDataId,
			OnReceiveEntireUnitInfo);
		
		// No finish callback is passed; all follow-up happens in OnReceiveEntireUnitInfo.
		Singleton<BasicConnectionUtility>.Instance.StartConnection(req, null, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// 詳細情報結果取得
	/// </summary>
	private void OnReceiveEntireUnitInfo(EntireUnitRes res)
	{
		// On failure the detail window stays closed and input blocked in
		// OnLongPressWithSender is restored.
		if (res.header.IsSuccess())
		{
			// 値をセット
			DetailGroup.UnitName.text 						= res.unit.unitMst.name;
			// Appending an empty string turns the numeric cost into text.
			DetailGroup.UnitCost.text 						= res.unit.unitMst.deckCost + string.Empty;
			DetailGroup.UnitMateria.text 					= UILabelUtility.ReplaceNewLine(res.unit.materiaMst.name, string.Empty);
			DetailGroup.UnitSpecialSkill.text 				= UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.name, string.Empty);
			DetailGroup.UnitSepcialSkillStatement.text 		= UILabelUtility.ReplaceNewLine(res.unit.unitMst.superSkillMst.statement, "nl");
			DetailGroup.UnitLeaderSkill.text 				= UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.name, string.Empty);
			DetailGroup.UnitLeaderSkillStatement.text 		= UILabelUtility.ReplaceNewLine(res.unit.unitMst.leaderSkill.statement, "nl");
			
			// A protect flag of 1 maps to clearLevel 0, which setUnitSkill shows as not yet
			// acquired; any other flag value shows the skill. For example, protectUnitSkill1 = 1
			// makes skill 1 show "未獲得".
			setUnitSkill(1, res.unit.protectUnitSkill1 == 1 ? 0 : 1, 
			    res.unit.unitMst.unitSkill1.name, res.unit.unitMst.unitSkill1.statement);
			setUnitSkill(2, res.unit.protectUnitSkill2 == 1 ? 0 : 1, 
			    res.unit.unitMst.unitSkill2.name, res.unit.unitMst.unitSkill2.statement);
			
			DetailGroupWindow.SetActive(true);
			if (NGUICamera != null) {
				// Only the front-effect layer, where the detail window sits, takes taps while it
				// is open.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_FRONTEFFECT);
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// A failed response goes through the same close path as the return button, which
			// restores the rows and the input.
			OnUnitDetailReturnButtonClicked();
		}
	}
	
	/// <summary>
	/// ユニット詳細を表示しているウィンドウを閉じる
	/// </summary>
	public void OnUnitDetailReturnButtonClicked()
	{
		// すべてのタッチ操作を有効にする
		foreach (Transform objectItem in UIGrid.transform)
		{
			// Undoes what OnLongPressWithSender disabled, for every grid child.
			BoxCollider boxCollider = objectItem.gameObject.GetComponent<BoxCollider>();
			if (boxCollider != null) {
				boxCollider.enabled = true;
			}
			
			UICustomButtonMessage buttonMessage = objectItem.gameObject.GetComponent<UICustomButtonMessage>();
			if(buttonMessage != null)
			{
				buttonMessage.enabled = true;
			}
			
			UIDragPanelContents panelContents = objectItem.gameObject.GetComponent<UIDragPanelContents>();
			if (panelContents != null) {
				panelContents.enabled = true;
			}
		}
		
		// 長押しイベントを有効化する
		enableUnitLongPress();

		DetailGroupWindow.SetActive(false);
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		}
		
		// The footer is handed back its own layer, matching the default camera mask set just
		// above.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// 切替ボタン押下処理。
	/// </summary>
	public void OnSwitchButtonClicked(GameObject sender)
	{
		// The first press starts at index 0 (Name); later presses step forward and wrap. With 9
		// entries, index 8 goes back to 0, and index 1 (Lv) goes to 2 (Cost).
		if (currentShowTypeKey < 0) {
			currentShowTypeKey = 0;
		} else {
			currentShowTypeKey = NGUIMath.RepeatIndex(currentShowTypeKey+1, DisplayProperties.Length);
		}
		// The chosen property is kept as an int and cast back for each controller.
		currentUnitShowType = (int)DisplayProperties[currentShowTypeKey];

		// 一旦無条件で繰り返す
		foreach (UnitBaseController controller in cachedUnitController)
		{
			// Applied to every cached controller, hidden ones included, so recycled rows keep the
			// same property when they are reused.
			controller.showType = (UnitBaseController.ShowPropertyType)currentUnitShowType;
			controller.Init();
		}
	}
	
	/// <summary>
	/// 整列ボタン押下処理。
	/// </summary>
	public void OnSortButtonClicked()
	{
		
		// UIを操作ロック
		if (NGUICamera != null) {
			// Input on this page is blocked and the sort button collider turned off before the
			// sort page is added on top. Update keeps the collider off until the default mask
			// returns.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}
		SortButton.GetComponent<BoxCollider>().enabled = false;
        UnitSortIndicatorModel indicatorModel = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		if (indicatorModel == null)
            indicatorModel = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;

		// The indicator flag is stored before the sort page loads, creating the model first if the
		// DataBase has none.
		indicatorModel.unitSortIndicator = true;
		Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(indicatorModel);
		// ユニット整列画面を増設
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"unit_sort_page", 
			PageSwitchManager.Effect.None, 
			PageSwitchManager.LoadType.Additional);
		
		// フッターをソートページの時はイベントを取らない。
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
		// The footer is both cut from events and moved off its layer while the sort page is shown.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	/// <summary>
	/// 詳細情報戻るボタン押下時の処理。
	/// </summary>
	public void OnInfoPopupBackButtonClicked()
	{
		// Leaves for the item list with pretask (1, 0), whatever the material type.
		InfoPopup.SetActive(false);
		
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"item_list_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new ItemListPagePretask(1, 0)
		);
	}
		
	/// <summary>
	/// 確認ポップアップ1を隠す処理。はいを押した時用の演出も含める
	/// </summary>
	public void OnConfirm1PopupOkButtonClicked()
	{
		// All input is blocked during the equip request; OnReceiveArmMateriaResult closes the
		// popups and sets the next mask.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		
		RequestArmMateria();
	}
	
	/// <summary>
	/// 確認ポップアップ1を隠す処理。
	/// </summary>
	public void OnConfirm1PopupCancelButtonClicked()
	{
		// Cancel and background tap close the swap confirm the same way, restoring the default
		// mask and footer layer.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		Confirm1Popup.SetActive(false);
	}
	
	/// <summary>
	/// 確認ポップアップ1を隠す処理。
	/// </summary>
	public void OnConfirm1PopupBackgroundLayerClicked()
	{
		// Same as the cancel handler for this popup.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		Confirm1Popup.SetActive(false);
	}

	
	/// <summary>
	/// 確認ポップアップ2を隠す処理。はいを押した時用の演出も含める
	/// </summary>
	public void OnConfirm2OkButtonClicked()
	{
		// Same flow as the swap confirm's OK button: block input, then send the equip request.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		
		RequestArmMateria();
	}
	
	/// <summary>
	/// 確認ポップアップ2を隠す処理。
	/// </summary>
	public void OnConfirm2CancelButtonClicked()
	{
		// Cancel and background tap close the equip confirm the same way.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		Confirm2Popup.SetActive(false);
	}
	
	/// <summary>
	/// 確認ポップアップ2を隠す処理。
	/// </summary>
	public void OnConfirm2PopupBackgroundLayerClicked()
	{
		// Same as the cancel handler for this popup.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		Confirm2Popup.SetActive(false);
	}
	
	/// <summary>
	/// 確認ポップアップ3ではいを押した時の処理
	/// </summary>
	public void OnConfirm3OkButtonClicked()
	{
		// Input is not blocked here; RequestLimitBreakWithMateria guards against a second tap by
		// disabling the OK collider.
		RequestLimitBreakWithMateria();
	}
	
	/// <summary>
	/// 確認ポップアップ3を隠す処理。
	/// </summary>
	public void OnConfirm3CancelButtonClicked()
	{
		// Cancel and background tap close the limit-break confirm the same way.
		Confirm3Popup.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// 確認ポップアップ3を隠す処理。
	/// </summary>
	public void OnConfirm3PopupBackgroundLayerClicked()
	{
		// Same as the cancel handler for this popup.
		Confirm3Popup.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// 情報ポップアップの戻るを押した
	/// </summary>
	public void OnInfoPopup2BackButtonClicked()
	{
		// After a limit break the stored unit list is marked for a new fetch, so the changed unit
		// is loaded fresh. The page then leaves for the item list with pretask (2, 0).
		InfoPopup2.SetActive(false);
		
		MateriaPageParamModel param = ScriptableObject.CreateInstance<MateriaPageParamModel>();
		param.materiaType = 1;
		Singleton<DataBase>.Instance.SetModel<MateriaPageParamModel>(param);
		
		// ユニット一覧を再取得させる
		UnitListModel unitListModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (unitListModel != null) {
			unitListModel.needGetApi = true;
			Singleton<DataBase>.Instance.SetModel<UnitListModel>(unitListModel);
		}
		
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"item_list_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new ItemListPagePretask(2, 0)
		);
	}
	#endregion

	#region SortUnits Message

	// ユニットの並び替え
	public void ExecuteSortMessage(object param)
	{
		// The parameter must be an int array with at least two entries; any other object fails the
		// cast with InvalidCastException.
		int[] activeIndex = (int[])param;
		UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		if (model != null)
		{
            // The sort is applied only when a unit list model exists; otherwise the message does
            // nothing.
            UIUnitSortUtility.SortUnits(activeIndex[0], activeIndex[1]);

			// スクロール要素を削除
			UIWrapContent wrapController = UIGrid.GetComponent<UIWrapContent>();
			if (wrapController != null)
			{
				// OnMoveにあるバーチャルポジションを修正
				wrapController.RemoveOnMove();

				// 更に並べ替え
				Init();

				// スクロールの初期化を実施する
				Singleton<CoroutineUtility>.Instance.WaitAndExecute(
					1.0f,
					()=>{
						// A second Restart runs one second later, after the one Init already
						// queues for the next frame.
						wrapController.Restart();
					}
				);
			}
		}
	}

	#endregion
	
	#region Conbine Mateirals
	
	/// <summary>
	/// 魔法石装備API
	/// </summary>
	private void RequestArmMateria()
	{
		// The unit and material are read from the models stored by OnUnitDetailButtonClicked. The
		// cached unit list and parties are deleted first, so later pages fetch the changed data.
		UnitSelectedModel unitData = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		MaterialSelectedModel materialData = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
		
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		MsgPackDataAPI req = MsgPackDataAPI.CreateConnection<UnitArmMateriaRes>(
			string.Format("/unit/armMateria?unit_data_id={0}&materia_mst_id={1}", unitData.unitModel.unitDataId, materialData.selectedMaterialData.materiaMstId),
			OnReceiveArmMateriaResult);
		
		// OnArmMateriaFinish is passed as the finish callback, while the response itself goes to
		// OnReceiveArmMateriaResult.
		Singleton<BasicConnectionUtility>.Instance.StartConnection(req, OnArmMateriaFinish, PageSwitchManager.Effect.None);
	}
	
	private void OnReceiveArmMateriaResult(UnitArmMateriaRes res)
	{
		// Both equip confirms are closed whatever the outcome, since either one may have sent the
		// request.
		Confirm1Popup.SetActive(false);
		Confirm2Popup.SetActive(false);
		if (res.header.IsSuccess())
		{
			// Only the status "OK" counts as equipped; any other status with a successful header
			// shows the error popup.
			if (res.armMateria.status == "OK")
			{
				InfoPopup.SetActive(true);
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
			}
			else
			{
				// The error button is registered only when the error popup is about to be shown.
				RegistUIButton(ErrorPopupButton, "OnErrorPopupButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				
				// enableを無効化
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
				
				ErrorPopup.SetActive(true);
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// On a header failure no popup is shown, and the default input is restored directly.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		}
	}
	
	private void OnArmMateriaFinish()
	{
		// In the first material tutorial the step id goes up by one, for example from 421 to 422.
		// The overlay is then reset and the FirstMaterialEnd status is sent.
		if (TutorialManager.IsFirstMaterial())
		{
			TutorialManager.ppt_id += 1;
			TutorialOverlayPageController overlayController = FindObjectOfType(typeof(TutorialOverlayPageController)) as TutorialOverlayPageController;
			overlayController.Reset();
			
			TutorialManager.SetTutorialStatus(
				TutorialManager.TutorialStatus.FirstMaterialEnd, 
				(api) => { 
					Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
				}
			);
		}
	}
	
	/// <summary>
	/// エラーポップアップを閉じる
	/// </summary>
	private void OnErrorPopupButtonClicked()
	{
		// enableにする
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		// Closing the error popup restores the default camera mask and the footer layer set aside
		// when it opened.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		ErrorPopup.SetActive(false);
	}
	
	/// <summary>
	/// 限界突破 with 魔法石API
	/// </summary>
	private void RequestLimitBreakWithMateria()
	{
		// Disabling the OK collider stops a second tap from sending the request twice; it is
		// re-enabled the next time Confirm3 opens.
		Confirm3OkButton.GetComponent<BoxCollider>().enabled = false;
		
		UnitSelectedModel unitData = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		MaterialSelectedModel materialData = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
		
		// Same cache deletion as the equip request, because a limit break changes the unit and
		// therefore its parties.
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		MsgPackDataAPI req = MsgPackDataAPI.CreateConnection<LimitBreakRes>(
			string.Format("/unit/limitBreak?unit_data_id={0}&materia_mst_id={1}", unitData.unitModel.unitDataId, materialData.selectedMaterialData.materiaMstId),
			OnReceiveLimitBreak);
		
		Singleton<BasicConnectionUtility>.Instance.StartConnection(req, null, PageSwitchManager.Effect.None);
	}
	
	private void OnReceiveLimitBreak(LimitBreakRes res)
	{
		// The confirm closes and input returns to default before the result is checked, so a
		// failure leaves the list usable.
		Confirm3Popup.SetActive(false);
		
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		if (res.header.IsSuccess())
		{
			UnitSelectedModel unitData = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			
			// 結果表示用のユニットを作り直す
			foreach (Transform objectItem in InfoPopup2UnitBase.transform)
			{
				// Old preview objects are destroyed before a new template copy is added, so one
				// preview is shown.
				Destroy(objectItem.gameObject);
			}
			
			// The preview uses the unit model stored before this response; the stored model is
			// swapped for the server's unit only at the end of this block.
			GameObject resultObject = NGUITools.AddChild(InfoPopup2UnitBase, UnitBase);
			UnitBaseController baseController = resultObject.GetComponent<UnitBaseController>();
			if (baseController != null) {
				baseController.UnitModel = unitData.unitModel;
				baseController.Init();
				resultObject.SetActive(true);
			}
			
			// バトルタイプ毎
			int baseTtype = unitData.unitModel.unitMst.battleType;
			if (LabelEvolutionStatusAttackHealTitle != null)
			{
				// Battle type 4 switches the first stat's heading to "回復力"; any other type shows
				// "攻撃力".
				if (baseTtype == 4){
					LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = "回復力";
				}else{
					LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = "攻撃力";
				}
			}
			
			// 限界突破回数
			InfoPopup2LimitBreakLevel.text = string.Format("{0}/4->{1}/4",
														   res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel,
														   res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel);
			
			// 最大レベル
			int afterMaxLevel 	= res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + res.limitBreak.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel * res.limitBreak.limitBreakInfo.afterUnitDetail.limitBreakLevel;
			// Maximum level is defaultMaxLevel + addLevel * limitBreakLevel. With 60 and 5, a
			// break from 1 to 2 gives 65 and 70, shown as "+5".
			int beforeMaxLevel 	= res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.defaultMaxLevel + res.limitBreak.limitBreakInfo.beforeUnitDetail.unitStatusMst.addLevel * res.limitBreak.limitBreakInfo.beforeUnitDetail.limitBreakLevel;
			InfoPopup2MaxLevel.text = string.Format("+{0}", afterMaxLevel - beforeMaxLevel);
			
			// こうげき力
			InfoPopup2Attack.text =  string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.attack - res.limitBreak.limitBreakInfo.beforeUnitDetail.attack);
			
			// 守り
			InfoPopup2Defence.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.defense - res.limitBreak.limitBreakInfo.beforeUnitDetail.defense);
			
			// HP
			InfoPopup2Hp.text = string.Format("+{0}", res.limitBreak.limitBreakInfo.afterUnitDetail.hp - res.limitBreak.limitBreakInfo.beforeUnitDetail.hp);
			
			InfoPopup2.SetActive(true);
			
			// Only the result popup takes taps, and its back button leads to the item list.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			
			// 更新情報の反映
			UnitSelectedModel param = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			// The server's unit replaces the stored one, so the detail flow sees the new break
			// level.
			param.unitModel = res.limitBreak.unitData;
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(param);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	#endregion
	
	#region Scroll Control
	/// <summary>
	/// スクロールの初回設定時
	/// </summary>
	private void onInitializeScrollItem(GameObject go, int index, int nextIndex)
	{
		// メインのモデル検索する
		UnitListModel model = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		// Without a unit list nothing is filled, and the row keeps its old contents and
		// visibility.
		if (model == null) {
			return;
		}

		// 引数から検索したい位置を探す
		int searchIndex = nextIndex;
		
		UnitBaseController controller;
		// Only rows in the cache are filled. A visible position with no unit gives a null model,
		// which setUnitParameter ignores, yet the row is still activated.
		if (go != null && this.cachedUnitObject.TryGetValue(go, out controller))
		{
			UnitSimpleModel unitBase = model.GetVisibleItem(searchIndex);
			
			this.setUnitParameter(controller, unitBase);
			go.SetActive(true);
		}
	}

	/// <summary>
	/// 長押し時用のイベントを追加する。
	/// </summary>
	private void enableUnitLongPress()
	{
		// Points each row's trigger at this page object. In the party-select tutorial the targets
		// are left as they were.
		foreach (Transform controller in UIGrid.transform)
		{
			LongPressTrigger atkTrigger = controller.gameObject.GetComponent<LongPressTrigger>();
			if (atkTrigger != null && !TutorialManager.IsFirstPartySelect()) {
				atkTrigger.targets = new GameObject[] { this.gameObject };
			}
			
		}
	}
	
	/// <summary>
	/// 長押し時用のイベントを解除する。
	/// </summary>
	private void disableUnitLongPress()
	{
		// The press state is reset and the long press disconnected before the targets are emptied.
		foreach (Transform controller in UIGrid.transform)
		{
			LongPressTrigger atkTrigger = controller.gameObject.GetComponent<LongPressTrigger>();
			if (atkTrigger != null) {
				atkTrigger.ResetPress();
				atkTrigger.DisconnectLongPress();
				atkTrigger.targets = new GameObject[] {};
			}
		}
	}
	#endregion
	
	#region UI Event Handlers
	/// <summary>
	/// ユニット選択ボタンを押下したとき。
	/// </summary>
	public void OnUnitButtonClicked(GameObject sender)
	{
		
		// Taps are refused while a tap is being handled or after a page switch has started;
		// OnEnable clears both flags.
		if (unitButtonLock || isSendProcess) {
			return;
		}
		
		unitButtonLock = true;

		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
		}
		
		// Expects a PartyEditRuntimeModel to be stored already. Its leader flag, party, slot and
		// edit mode are read before it is replaced.
		PartyEditRuntimeModel editModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		bool isLeader = editModel.IsLeader;
		PartyModel party = editModel.CurrentPartyModel;
		int unitIndex = editModel.SelectUnitIndex;
		int editMode = editModel.editMode;

		// A fresh model is stored, carrying over the leader flag, party, slot index and edit mode and
		// replacing only the unit.
		editModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		editModel.UnitModel = sender.GetComponent<UnitBaseController>().UnitModel;
		editModel.IsLeader = isLeader;
		editModel.CurrentPartyModel = party;
		editModel.SelectUnitIndex = unitIndex;
		editModel.editMode = editMode;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(editModel);

		UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
		unitSelectedModel.unit = sender;
		unitSelectedModel.unitModel = editModel.UnitModel;
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		
		// トレーニングの時だけこの処理を走らせる(ユニットリーダー変更時)
		if (TutorialManager.IsFirstPartySelect()) {
			if (TutorialManager.ppt_id == 9216) {
				if (editModel.UnitModel.unitMstId == 721) { // カエル
					TutorialManager.ppt_id = 9217;
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Clean, 
						new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_3, false));
				}
			}else if(TutorialManager.ppt_id == 9218){
				if(editModel.UnitModel.unitMstId == 791){ // マルボロクラシック
					TutorialManager.ppt_id = 9221;
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Clean, 
						new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_3, false));
				}
			}else if(TutorialManager.ppt_id == 9220){
				if(editModel.UnitModel.unitMstId == 781){ // 逢魔ヶ刻密造ジン
					TutorialManager.ppt_id = 9221;
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading, 
						PageSwitchManager.LoadType.Clean, 
						new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_3, false));
				}
			}
		} else {

			// Edit mode 2 returns to party edit mode 2, mode 3 to the joint party edit page, and
			// any other value to party edit mode 3.
			switch (editModel.editMode)
			{
				case 2:
				    // 遷移
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_2, false));
					break;
				case 3:
				    // 遷移
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"joint_party_edit_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Normal,
						new JointPartyEditPagePretask(JointPartyEditPageController.EDIT_MODE_2));
					break;
					
				default:			
					// リーダーに変更したいなら変更許可画面に遷移
					Singleton<PageSwitchManager>.Instance.SwitchPage(
						"party_edit_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Normal,
						new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_3, false));
					break;
			}
		}
		// Set after the branch, so further unit taps are refused until OnEnable clears the flag.
		isSendProcess = true;
		unitButtonLock = false;
	}

	/// <summary>
	/// 所属中ボタン押下時
	/// </summary>
	public void OnCurrentUnitClicked(GameObject sender)
	{
		// Removes the unit in the selected slot. It uses the same double-tap guard as
		// OnUnitButtonClicked and expects a stored PartyEditRuntimeModel.
		if (unitButtonLock || isSendProcess) {
			return;
		}
		
		unitButtonLock = true;
		
		PartyEditRuntimeModel editModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
		int unitIndex = editModel.SelectUnitIndex;
		PartyModel party = editModel.CurrentPartyModel;
		int currentEditMode = editModel.editMode;
		
		UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
		
		unitSelectedModel.unit = sender;
		unitSelectedModel.unitModel = editModel.UnitModel;
		// The selection is stored before the last-unit check, so it is saved even when removal is
		// refused.
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		
		// 最後のユニットなら、外せない
		if (editModel.IsLastUnit) {
			// 当たり判定無効にすればいいだけ
			// 親がPopupなので、呼ばれる事はない想定
			return;
		}

		// これ書かないと MegEditPageのOnResumeの通信が走る
		editModel = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		editModel.UnitModel = ScriptableObject.CreateInstance<UnitSimpleModel>();
		editModel.UnitModel.unitMst = ScriptableObject.CreateInstance<UnitMstModel>();
		editModel.UnitModel.unitMst.leaderSkill = ScriptableObject.CreateInstance<UnitLeaderSkillMst>();
		editModel.CurrentPartyModel = party;
		editModel.SelectUnitIndex = unitIndex;
		Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(editModel);
		// Uses the edit mode captured before the model was replaced; the page targets match
		// OnUnitButtonClicked's, with no transition effect.
		switch (currentEditMode) {
		case 2:
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"party_edit_page",
				PageSwitchManager.Effect.None,
				PageSwitchManager.LoadType.Normal,
				new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_2, false));
			break;
		case 3:
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"joint_party_edit_page",
				PageSwitchManager.Effect.None,
				PageSwitchManager.LoadType.Normal,
				new JointPartyEditPagePretask(JointPartyEditPageController.EDIT_MODE_2));
			break;
			
		default:
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"party_edit_page",
				PageSwitchManager.Effect.None,
				PageSwitchManager.LoadType.Normal,
				new PartyEditPagePretask(PartyEditPageController.EDIT_MODE_3, false));
			break;
		}
		isSendProcess = true;
		unitButtonLock = false;
	}

	/// <summary>
	/// ボタンを有効化する
	/// </summary>
	public void EnableUnit(GameObject unit)
	{
		// 数が多いので、ここでイベント割り当てを行う
		RegistUIButton(
			unit, 
			"OnUnitButtonClicked", 
			UIButtonMessage.Trigger.OnClick,
			0.5f);
		
		// The tap handler is registered for any object, but the controller is enabled only when
		// the row is in the cache.
		UnitBaseController controller;
		if (cachedUnitObject.TryGetValue(unit, out controller)) {
			controller.SetEnable();
		}
	}

	/// <summary>
	/// ボタンを無効化する
	/// </summary>
	void DisableUnit(GameObject unit, string message)
	{
		// Mirrors EnableUnit: the handler is removed and the reason text shown on cached rows.
		UnregistUIButton(unit);
		UnitBaseController controller;
		if (cachedUnitObject.TryGetValue(unit, out controller)) {
			controller.SetDisable(message);
	    }
    }

    /// <summary>
    /// 残りコスト計算
    /// </summary>
    int getAvailableCost(PartyModel party, PartyUnitModel unit)
    {
        // 現在のパーティのコストを考慮する
        int tmpCost = 0;
        // Sums the cost of filled party slots, leaving out partner slots (isPartnerUnit 1), and
        // subtracts the slot's current unit before taking the rest from the user's cost cap. For
        // example, with a cap of 50, members costing 10, 12 and 8, a partner costing 15, and a
        // current unit of 12: used is 30 − 12 = 18, so 32 is left.
        foreach (PartyUnitModel selectedUnit in party.partyUnit)
        {
            if (selectedUnit.isPartnerUnit != 1 && selectedUnit.unitMstId != 0)
            {
                tmpCost += selectedUnit.deckCost;
            }
        }
        tmpCost -= unit.deckCost;

        // ユーザー情報更新
        return Singleton<DataBase>.Instance.GetModel<UserDataModel>().deckCost - tmpCost;
    }

    /// <summary>
    /// True when another filled, non-partner slot already holds this exact unit; the unit in the
    /// slot being edited does not count.
    /// </summary>
    bool isInParty(int unitDataId, PartyUnitModel[] partyUnit, PartyUnitModel currentUnit)
    {
        foreach (PartyUnitModel partyUnitModel in partyUnit)
        {
            if (partyUnitModel.unitMstId != 0 && partyUnitModel.isPartnerUnit != 1)
            {
                if (partyUnitModel.unitDataId == unitDataId && currentUnit.unitDataId != unitDataId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when a filled, non-partner slot holds the same unique unit as the candidate. Candidates
    /// that are the current unit, or share its unique id, pass. For example, a current unit with
    /// unique id 7 lets another 7 through, while a 9 is blocked when any member is a 9.
    /// </summary>
    bool isSameUnitInParty(UnitSimpleModel unit, PartyUnitModel[] partyUnit, PartyUnitModel currentUnit)
    {
        foreach (PartyUnitModel partyUnitModel in partyUnit)
        {
            if (partyUnitModel.unitMstId != 0 && partyUnitModel.isPartnerUnit != 1)
            {
                if (partyUnitModel.unitUniqueId == unit.unitMst.unitUniqueId && unit.unitDataId != currentUnit.unitDataId &&
                    unit.unitMst.unitUniqueId != currentUnit.unitUniqueId)
                {
                    return true;
                }
            }
        }
        return false;
    }
	
	/// <summary>
	/// 各ユニットコントローラーにパラメータを設定する。
	/// </summary>
	private void setUnitParameter(UnitBaseController controller, UnitSimpleModel model)
	{
		// A missing controller or model leaves the row untouched.
		if (controller == null || model == null) {
			return;
		}
		
		// 値の設定
		controller.UnitModel = model;
		
		// 表示設定
		if (currentShowTypeKey < 0) {
			// The first row filled fixes the starting property: Lv (index 1) in unit-select mode,
			// Name (index 0) otherwise. The index is kept so later rows and switch presses
			// continue from it.
			int idx;
			if (UnitTopPageController.PageSettings == UnitTopPageController.UNIT_SELECT_SETTINGS) {
				idx = 1;
			} else {
				idx = 0;
			}
			controller.showType = DisplayProperties[idx];
			currentShowTypeKey = idx;
		} else {
			controller.showType = DisplayProperties[currentShowTypeKey];
		}
		
		// ユニット選択の場合は表示は隠しておく
		if (UnitTopPageController.PageSettings == UnitTopPageController.UNIT_SELECT_SETTINGS) {
			// Checks run in this order: the current slot unit, already in the party, over cost,
			// duplicate unique unit, and otherwise enabled. A unit that is both in the party and
			// over cost therefore shows "パーティに加入中".
			controller.showParty = false;
			PartyEditRuntimeModel editModel =Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
			PartyModel currentPartyModel = editModel.CurrentPartyModel;
			PartyUnitModel currentUnitModel = editModel.CurrentUnitModel;
			
			// 選択中のユニット
			if (currentUnitModel.unitMstId != 0 && controller.UnitModel.unitDataId == currentUnitModel.unitDataId) {
				// The current unit cannot be removed when it is the last one; otherwise it gets
				// the remove handler and a red notice.
				if (editModel.IsLastUnit) {
					DisableUnit(controller.gameObject, "[ff0000]全パーティの" +  Environment.NewLine + "ユニットが" + Environment.NewLine + "外れているため" + Environment.NewLine + "選択不可[-]");
				}else{
					controller.DisableLabel.text = "[ff0000]選択中" + Environment.NewLine + "タップで" + Environment.NewLine + "パーティから解除[-]";
					controller.DisableSprite.SetActive(true);
                    Debug.Log("registering current unit clicked");
					RegistUIButton(controller.gameObject, "OnCurrentUnitClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
				}
			} else if (isInParty(controller.UnitModel.unitDataId, currentPartyModel.partyUnit, currentUnitModel)) {
				DisableUnit(controller.gameObject, "パーティに" + Environment.NewLine + "加入中");
			} else if (controller.UnitModel.unitMst.deckCost > this.getAvailableCost(currentPartyModel, currentUnitModel)) {
				DisableUnit(controller.gameObject, "コストオーバー");
			} else if (isSameUnitInParty(model, currentPartyModel.partyUnit, currentUnitModel)) {
				DisableUnit(controller.gameObject, "同ユニットは" + Environment.NewLine + "パーティに1体のみ");
			}else{
				EnableUnit(controller.gameObject);
			}
		}
		
		// 描画反映
		controller.Init();

		// モード別状態
		if (UnitTopPageController.PageSettings == MATERIA_SETTINGS)
		{
			// Materia mode computes four block reasons. Each later check overwrites statement, so
			// the label shows the last one that applies, in this order: equipped, rank, break
			// limit, usage limit.
			MaterialSelectedModel materialData = Singleton<DataBase>.Instance.GetModel<MaterialSelectedModel>();
			UserMateriaDataModel userMateriaData = Singleton<DataBase>.Instance.GetModel<UserMateriaDataModel>();

			string statement = string.Empty;
			bool isBlockByNotQualifiedRank = false;
			bool isBlockByAlreadySet = false;
			bool isBlockByMaximumBreakthroughCount = false;
			bool isBlockByOverRestrictedLimitCount = false;
			
			// Applies to every material type: a unit already holding this materia is greyed out as
			// equipped.
			if (materialData.selectedMaterialData.materiaMstId == model.materia) {
				isBlockByAlreadySet = true;
				statement = "装備中";
			}
			
			if (materialData != null && materialData.selectedMaterialData.type == 1) {
				// Limit-break material cannot go to units whose minimum rarity is above the
				// material's capable rank.
				if (model.unitMst.uniqueUnitMinRarity > materialData.selectedMaterialData.capableRank) {
					isBlockByNotQualifiedRank = true;
					statement = "ランク外";
				}
			}
			if (materialData != null && materialData.selectedMaterialData.type == 1) {
				// At or past the break limit, units with majorCharacter 1 read "使用不可" and other
				// units "限界突破済み".
				if (model.limitBreakLevel >= model.unitStatusMst.limitBreakLimit) {
					isBlockByMaximumBreakthroughCount = true;
					
					if (model.unitMst.majorCharacter == 1) {
						statement = "使用不可";
					} else {
						statement = "限界突破済み";
					}
				}
			}
			if (materialData != null && materialData.selectedMaterialData.type == 1) {
				// Reaching the user's limit counts as used up. For example, with a limit of 3 and
				// a count of 3 the row reads "3回使用済み".
				if (model.limitMateriaCount >= userMateriaData.restrictedLimitMateriaCount) {
					isBlockByOverRestrictedLimitCount = true;
					statement = string.Format("{0}回使用済み", userMateriaData.restrictedLimitMateriaCount);
				}
			}
			
			string historyController = PageRoot.PeekHistory();
			// In the material tutorial only the two ids can be tapped, whatever blocks apply, and
			// the grey-out is left as it is.
			if (historyController != null && historyController.Contains("tutorial_overlay_page") && TutorialManager.IsFirstMaterial())
			{
				if (controller.UnitModel.unitMstId == 50001 || controller.UnitModel.unitMstId == 50002)
				{
					controller.attachEvent = true;
				}
				else
				{
					controller.attachEvent = false;
				}
			}
			else if (isBlockByAlreadySet 
					 || isBlockByNotQualifiedRank
					 || isBlockByMaximumBreakthroughCount
					 || isBlockByOverRestrictedLimitCount)
			{
				// A blocked row is greyed out, shows the reason and loses both its tap response
				// and its colour feedback.
				controller.grayOutSprite.SetActive(true);
				controller.grayOutReason.text = statement;
				
				// タッチ判定を無効
				controller.attachEvent = false;
				controller.GetComponent<UIButtonColorCurve>().enabled = false;
			}
			else
			{
				controller.grayOutSprite.SetActive(false);
				controller.grayOutReason.text = string.Empty;
				
				// タッチ判定を有効
				controller.attachEvent = true;
				controller.GetComponent<UIButtonColorCurve>().enabled = true;
			}
			
			// The handler is registered after the one-second delay or removed at once, keeping it
			// in step with attachEvent.
			if (controller.attachEvent){
				StartCoroutine(RegisterUnitBaseButton(controller.gameObject));
			}
			else{
				UnregistUIButton(controller.gameObject);
			}
		}
		else
		{
			// Modes other than materia always clear the grey-out and accept touch; unit-select
			// blocking is done through DisableUnit instead.
			controller.grayOutSprite.SetActive(false);
			controller.grayOutReason.text = string.Empty;
			
			// タッチ判定を有効
			controller.attachEvent = true;
			controller.GetComponent<UIButtonColorCurve>().enabled = true;
		}
	}
	
	/// <summary>
	/// 渡されたパスから素材画像テクスチャを返す
	/// </summary>
	private Texture2D getMaterialTexture(string img)
	{
		Texture2D texture = null;
		
		// Looks up "item/material" with the name plus ".jpg". When no entry exists the result is
		// null, and callers keep the texture they had.
		TextureModel textureModel = TextureListModel.GetTextureModel("item/material", img + ".jpg");
		if (textureModel != null) {
			texture = textureModel.Texture;
		}
		
		return texture;
	}
	
	/// <summary>
	/// ユニット詳細を表示するウィンドウを閉じる 
	/// </summary>
	public void OnDetailGroupReturnButtonClicked()
	{
		// Only hides the window. Unlike OnUnitDetailReturnButtonClicked, it does not restore the
		// row colliders, long press, camera mask or footer layer.
		DetailGroupWindow.SetActive(false);
	}
	
	/// <summary>
	/// ユニットに持っている専用スキルを取得して表示する．
	/// </summary>
	/// <param name="idx">取得するスキルが1つめか2つめか．</param>
	/// <param name="clearLevel">解放レベルかどうか．</param>
	/// <param name="skill">スキル名．</param>
	/// <param name="skill_statement">スキルの説明文．</param>
	private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = "")
	{
		// An empty skill name is checked first, so a skill with no name shows "なし" and "-" even
		// when locked. Then clearLevel 0 shows "未獲得" with the unlock note, and anything else shows
		// the name with its trimmed statement.
		string noSkill = "なし";
		string defaultStatement = "-";
		string notAchieveMent = "未獲得";
		string caveat = "ユニットストーリーをクリアで解放";
		
		// Only 1 and 2 are handled; any other index changes no label.
		switch (idx)
		{
			case 1:
				if (skill == string.Empty){
					DetailGroup.UnitSkill1.text = noSkill;
					DetailGroup.UnitSkill1Statment.text = defaultStatement;
				}else if(clearLevel == 0){
					DetailGroup.UnitSkill1.text = notAchieveMent;
					DetailGroup.UnitSkill1Statment.text = caveat;
				}else{
				DetailGroup.UnitSkill1.text = skill;
				DetailGroup.UnitSkill1Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
				break;
				
			case 2:
				if (skill == string.Empty){
					DetailGroup.UnitSkill2.text = noSkill;
					DetailGroup.UnitSKill2Statment.text = defaultStatement;
				}else if(clearLevel == 0){
					DetailGroup.UnitSkill2.text = notAchieveMent;
					DetailGroup.UnitSKill2Statment.text = caveat;
				}else{
					DetailGroup.UnitSkill2.text = skill;
					DetailGroup.UnitSKill2Statment.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
				}
				break;
		}
	}
	#endregion
}
