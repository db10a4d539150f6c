/*
 * Runs the unit enhancement screen. It shows the selected unit's current stats and lets the player
 * step a target level up or down. It previews the stats, the growth points and the gold that level
 * would cost, then sends a power-up request to the server. The chosen level lives in _level, and
 * every step calls CheckEnhancement, CheckNextLevel, CheckPreviousLevel, UpdateProgressBar and
 * UpdateGaugeEffect so labels and button states agree. Unit and user data are read from DataBase
 * on each call, and after a server reply the new unit model is stored and Init rebuilds the
 * screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnhancementPageController : UIControllerBase {

	/// <summary>
	/// Prefab that CreateThumbnail instantiates twice per call, once under UnitTrans and once under
	/// PopupContents.
	/// </summary>
	public GameObject	UnitBase;
	/// <summary>
	/// Tint applied to a button's child sprite whenever its collider is turned off; enabling a
	/// button sets the tint back to white.
	/// </summary>
	public Color		DisableColor;

	public GameObject PlusButton;
	public GameObject MinusButton;
	public GameObject SaleButton;
	public GameObject EvolveButton;
	public GameObject EnhanceButton;
	public GameObject ReturnButton;
	public GameObject BaseChangeButton;
	public GameObject HelpButton;
	public GameObject HelpWindow;
	public GameObject HelpCloseButton;
	public GameObject StoryPopupCloseButton;
	/// <summary>
	/// Parent of the displayed unit; CreateThumbnail destroys its children before adding a new one,
	/// and ChangeUnitObjectDepth shifts the widgets beneath it.
	/// </summary>
	public Transform UnitTrans;

	/// <summary>
	/// Current-stat labels. CheckEnhancement parses them back with int.Parse as the baseline for
	/// the "+n" differences, so they must hold plain numbers, and LabelLv must keep its "level/max"
	/// form.
	/// </summary>
	public UILabel LabelLv;
	public UILabel LabelHp;
	public UILabel LabelAtk;
	public UILabel LabelAtkName;
	public UILabel LabelDef;
	public UILabel LabelPoint;
	public UILabel LabelGold;

	/// <summary>
	/// Preview labels for the target level; CheckEnhancement fills them with colour markup and a
	/// "+n" suffix when a value rises.
	/// </summary>
	public UILabel LabelAfterLv;
	public UILabel LabelAfterHp;
	public UILabel LabelAfterAtk;
	public UILabel LabelAfterDef;

	public UILabel LabelConsumePoint;
	public UILabel LabelConsumeGold;

	public UILabel LabelNextPoint;
	public UISprite	PointSprite;
	public UISprite GoldSprite;
	public UILabel PointLabel;
	public UILabel GoldLabel;

	public GameObject GaugeEffect;
	/// <summary>
	/// Three digit objects for hundreds, tens and ones; Num_S is indexed by a digit value 0 to 9,
	/// so it needs ten textures.
	/// </summary>
	public GameObject[] NumS_Obj;
	/// <summary>
	/// Same three-digit layout as NumS_Obj, filled from Num_M when the enhance button is pressed.
	/// </summary>
	public GameObject[] NumM_Obj;
	public Texture2D[] Num_S;
	public Texture2D[] Num_M;

	public GameObject EnhanceEffect;

	/// <summary>
	/// Must carry a UISlider with a child named "Foreground"; UpdateProgressBar tints that child
	/// and tweens the slider value.
	/// </summary>
	public GameObject PtBar;
	/// <summary>
	/// Its UICamera event mask is switched to LAYER_NONE to block input during a request, and
	/// restored afterwards.
	/// </summary>
	public GameObject NGUICamera;

	public GameObject			PopupContents;
	public GameObject			StoryPopup;
	public UILabel				PopupStoryLabel;
	public UILabel				PopupMapLabel;
	public UILabel				PopupAreaLabel;

	
	/// <summary>
	/// Taken from PtBar in Awake; UpdateProgressBar and plusCallBack both need it set.
	/// </summary>
	private UISlider	slider;

	/// <summary>
	/// Target level chosen with plus and minus. Init resets it to the unit's real level. Plus is
	/// disabled past the cap and minus below the real level, so it stays between those bounds.
	/// </summary>
	private int _level;
	
	/// <summary>
	/// Ten bar colours indexed by how many levels the target sits above the real level;
	/// UpdateProgressBar uses AddLevel09 for 9 and anything outside 0 to 8.
	/// </summary>
	[System.Serializable]
	public class ProgressColorList{
		public Color AddLevel00;
		public Color AddLevel01;
		public Color AddLevel02;
		public Color AddLevel03;
		public Color AddLevel04;
		public Color AddLevel05;
		public Color AddLevel06;
		public Color AddLevel07;
		public Color AddLevel08;
		public Color AddLevel09;
	}
	
	public ProgressColorList ProgressColor;

	
	/// <summary>
	/// Set once the first tutorial power-up has finished; from then on plus clicks and
	/// OnPowerUpFinish follow the tutorial path.
	/// </summary>
	private bool hasEnhanced = false;
	#region UI実装部分

	// Use this for initialization
	void Awake () {

		//チュートリアル中に強化画面に遷移した場合は制限された機能のみ有効にしておく
		if(TutorialManager.IsFirstEnhancement()){

			// During the first-enhancement tutorial only plus and enhance get handlers; no other
			// button is registered in this branch.
			if( PlusButton != null){
				RegistUIButton(PlusButton, "OnPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( EnhanceButton != null){
				RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}

		}else{

			//ボタン登録
			if( PlusButton != null){
				RegistUIButton(PlusButton, "OnPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if( MinusButton != null){
				RegistUIButton(MinusButton, "OnMinusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if( SaleButton != null){
				RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( EvolveButton != null){
				RegistUIButton(EvolveButton, "OnEvolveButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( EnhanceButton != null){
				RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( ReturnButton != null){
				RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( BaseChangeButton != null){
				RegistUIButton(BaseChangeButton, "OnEnhancementUnitSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( HelpButton != null){
				RegistUIButton(HelpButton, "OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( HelpCloseButton != null){
				RegistUIButton(HelpCloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
			if( StoryPopupCloseButton != null){
				RegistUIButton(StoryPopupCloseButton, "OnStoryPopupCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
		}

		// Without PtBar the slider stays null.
		if( PtBar != null){
			slider = PtBar.GetComponent<UISlider>();
		}

	}


	/// <summary>
	/// Runs on every activation, not once like Awake, so each time the page is shown it is rebuilt
	/// from the currently selected unit.
	/// </summary>
	void OnEnable() {
		SetAtlasTexture();

		if (TutorialManager.IsFirstEnhancement()) {
			//最初の強化画面だったチュートリアルを始める
			TutorialManager.ppt_id = 230;
			// The overlay page loads additively one second later, so it sits on top of this page
			// rather than replacing it.
			CoroutineUtility.Instance.WaitAndExecute(1, ()=>{
				PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page",PageSwitchManager.Effect.None,PageSwitchManager.LoadType.Additional);
			});
		}

		Init();
	}

	/// <summary>
	/// Initialize
	/// </summary>
	void Init () {

		//DataBaseよりユーザ情報や選択中のユニットを取得
		UserDataModel userModel  = DataBase.Instance.GetModel<UserDataModel>();
		// If either model is missing, the method returns before touching any label.
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (userModel == null || selectedModel == null){
			return;
		}

		//選択中ユニットのサムネイル作製
		UnitSimpleModel unitModel = selectedModel.unitModel;
		// The fresh thumbnail is written back into the selected model so later readers of
		// UnitSelectedModel see the object now on screen.
		GameObject unit = CreateThumbnail(unitModel);
		selectedModel.unit = unit;

		DataBase.Instance.SetModel(selectedModel);

		//LvとHpとAtkとDefとを作製
		LabelLv.text = string.Format("{0}/{1}", unitModel.unitLevel, unitModel.unitStatusMst.defaultMaxLevel + (unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel));
		// The cap after the slash is defaultMaxLevel + addLevel * limitBreakLevel, e.g. 50 + 5 * 2
		// = 60; CheckNextLevel, UpdateNextPoint and CheckEnhancement use the same sum. Any earlier
		// target is discarded here.
		_level = unitModel.unitLevel;
		LabelHp.text = unitModel.hp.ToString();
		LabelAtk.text = unitModel.attack.ToString();
		// Battle type 4 gets the alternate caption for the attack stat.
		LabelAtkName.text = (unitModel.unitMst.battleType == 4)? "回復力" : "攻撃力";
		LabelDef.text = unitModel.defense.ToString();

		//成長LvとHpとAtkとDefとを作製
		LabelAfterLv.text = string.Format("{0}/{1}", unitModel.unitLevel, unitModel.unitStatusMst.defaultMaxLevel + (unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel));
		LabelAfterHp.text = unitModel.hp.ToString();
		LabelAfterAtk.text = unitModel.attack.ToString();
		LabelAfterDef.text = unitModel.defense.ToString();

		LabelPoint.text = userModel.unitGrowthPoint.ToString(); 

		LabelConsumePoint.text = "消費強化 0Pt"; //使用ポイントの欄追加

		LabelGold.text = userModel.virtualMoney.ToString();
		LabelConsumeGold.text = "0";

		PointSprite.spriteName = "icon_positive";
		PointLabel.text = "[00ff00]強化ポイント OK[-]";

		GoldSprite.spriteName = "icon_positive";
		GoldLabel.text = "[00ff00]Gold OK[-]";

		// Called with the real level, so the hint uses the unit's actual exp rather than a level
		// threshold.
		UpdateNextPoint(_level);

		// プログレスバー更新
		UpdateProgressBar(_level);

		//ボタン操作の初期化
		UnregistUIButton(EnhanceButton);
		// Enhance starts unusable on every Init. OnPlusButtonClicked must re-register it, and
		// CheckEnhancement must re-enable its collider, before it works again.
		EnhanceButton.collider.enabled = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
		GaugeEffect.SetActive(false);
		
		

		// 進化可能であれば
		if(!CheckEvolution(unitModel)){
		}
		
		// ボタン操作の確認
		CheckNextLevel(_level);
		// At start _level equals the real level, so previous falls below it and minus begins
		// disabled.
		CheckPreviousLevel(_level);

		// In the help tutorial this opens the help window right after the screen is built.
		StartTutorialWhenIsNeeded();
	}

	void Update () {
	

	}


	/// <summary>
	/// Shows how many points reach targetLevel + 1, or a max message once that level passes the
	/// cap.
	/// </summary>
	public void UpdateNextPoint(int targetLevel){
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (selectedModel == null){
			return;
		}
		
		UnitSimpleModel unitModel = selectedModel.unitModel;
		int maxLevel = unitModel.unitStatusMst.defaultMaxLevel + (unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel);

		var nextLevel = targetLevel + 1;
		//1.0.1現在のレベルが現在のレベルと同じなら現在の経験値を使う
		var currentExp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, targetLevel);
		if(targetLevel == unitModel.unitLevel){
			currentExp = unitModel.unitExp;
		}

		// For example, at the real level 10 with unitExp 1050 and a level-11 threshold of 1200,
		// the label asks for 150 more points.
		var nextExp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, nextLevel) - currentExp;

		if(nextLevel <= maxLevel){
			LabelNextPoint.text = string.Format("あと強化[ff0000]{0}[-]Ptで Lv.{1}", nextExp, nextLevel);
		}else{
			LabelNextPoint.text = "Lv Maxです";
		}

	}

	/// <summary>
	/// Colours the bar by levels gained, then animates its fill. When the target equals the real
	/// level, the fill shows progress inside that level; for any higher target it shows a full bar.
	/// </summary>
	public void UpdateProgressBar(int targetLevel){
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (selectedModel == null){
			return;
		}
		
		UnitSimpleModel unitModel = selectedModel.unitModel;
		// The "Foreground" child is looked up on each call; renaming it in the prefab breaks this
		// lookup.
		UISprite sprite = slider.transform.FindChild("Foreground").gameObject.GetComponent<UISprite>();
		// t is the number of levels above the real level; minus keeps it from going negative.
		var t = targetLevel - unitModel.unitLevel;
		//色の変化
		switch(t){
		case 0 : 
			sprite.color = ProgressColor.AddLevel00;
			break;
		case 1 : 
			sprite.color = ProgressColor.AddLevel01;
			break;
		case 2 : 
			sprite.color = ProgressColor.AddLevel02;
			break;
		case 3 : 
			sprite.color = ProgressColor.AddLevel03;
			break;
		case 4 : 
			sprite.color = ProgressColor.AddLevel04;
			break;
		case 5 : 
			sprite.color = ProgressColor.AddLevel05;
			break;
		case 6 : 
			sprite.color = ProgressColor.AddLevel06;
			break;
		case 7 : 
			sprite.color = ProgressColor.AddLevel07;
			break;
		case 8 : 
			sprite.color = ProgressColor.AddLevel08;
			break;
		case 9 : 
			sprite.color = ProgressColor.AddLevel09;
			break;
		default :
			sprite.color = ProgressColor.AddLevel09;
			break;
		}
		
		// For a target above the real level, the bar measures from the previous threshold, so
		// remainingExp equals levelExpGap and the fill stays at 1.
		var currentExpLevel = targetLevel - 1;
		var currentExp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, currentExpLevel);
		float from = 1f;
		float to = 0f;
		
		// At the real level the span becomes this level to the next one, measured from the unit's
		// actual exp.
		if(targetLevel == unitModel.unitLevel){
			from = 0f;
			currentExpLevel = unitModel.unitLevel;
			targetLevel = unitModel.unitLevel + 1;
			currentExp = unitModel.unitExp;
		}
		
		//現在のExp割合
		var levelExpMin = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, currentExpLevel);
		var levelExpMax = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, targetLevel);
		var levelExpGap = levelExpMax - levelExpMin;
		var remainingExp = levelExpMax - currentExp;

		
			
		// Example: thresholds 1000 and 1200 with unitExp 1050 give gap 200 and remaining 150, so
		// the fill is 50 / 200 = 0.25. When the two are equal, the division is skipped.
		if(levelExpGap != remainingExp){
			from = (float)(levelExpGap-remainingExp) / (float)levelExpGap;
		}
		

		//値の推移
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"from"		, to,
				"to"		, from,
				"time"		, 0.5f,
				"easetype"	, iTween.EaseType.easeOutCubic,
				"onupdate"  , "plusCallBack"
			)
		);
	}


	/// <summary>
	/// Shows the number of levels gained as three digit textures and the gauge effect, which
	/// appears only when the target is above the real level.
	/// </summary>
	public void UpdateGaugeEffect(int targetLevel){
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (selectedModel == null){
			return;
		}
		
		UnitSimpleModel unitModel = selectedModel.unitModel;
		
		
		int levelUpValue = targetLevel - unitModel.unitLevel;
		
		// The value is split into decimal digits, e.g. 12 gives [1, 2], so hundreds 0, tens 1,
		// ones 2. A value with four or more digits matches no case and all three stay 0.
		string value = levelUpValue.ToString();
		int[] nums = new int[value.Length];
		for (int i = 0; i < nums.Length; i++){
			nums[i] = int.Parse(value.Substring(i, 1));
		}
		
		int hundred = 0;
		int ten = 0;
		int one = 0;
		
		switch(nums.Length){
		case 3 :
			hundred = nums[0];
			ten = nums[1];
			one = nums[2];
			break;
		case 2 :
			hundred = 0;
			ten = nums[0];
			one = nums[1];
			break;
		case 1 :
			hundred = 0;
			ten = 0;
			one = nums[0];
			break;
		}
		
		
		NumS_Obj[0].renderer.material.mainTexture = Num_S[hundred];
		NumS_Obj[1].renderer.material.mainTexture = Num_S[ten];
		NumS_Obj[2].renderer.material.mainTexture = Num_S[one];
		
		// Hidden first, so stepping back to the real level removes the effect.
		GaugeEffect.SetActive(false);
		if(unitModel.unitLevel < targetLevel){
			GaugeEffect.SetActive(true);
		}
		
	}

	/// <summary>
	/// Called by click and by long press. The collider check stops a long press from stepping past
	/// a limit once CheckNextLevel has disabled the button.
	/// </summary>
	public void OnPlusButtonClicked() {
		Debug.Log("OnPlusButtonClicked");
		if(PlusButton.GetComponent<BoxCollider>().enabled == false)
			return;
		// Init unregisters the enhance handler, so the first plus step after each Init adds it
		// back.
		if (!EnhanceButton.GetComponent<UICustomButtonMessage>()){
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);//重複登録はされない
		}

		// On the tutorial path, plus moves only one step from the real level. Once _level is
		// higher, further clicks return without changing anything.
		if (TutorialManager.IsFirstEnhancement() || hasEnhanced){
			var selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
			if (selectedModel != null && this._level == selectedModel.unitModel.unitLevel ){
				TutorialManager.ppt_id = 231;
				//一時的にチュートリアル中の操作を制限解除する
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);

				// The overlay is lifted for one second so the button changes can be seen, then it
				// is restored.
				CoroutineUtility.Instance.WaitAndExecute(1f, ()=>{
					PageLoader.Instance.SetPageActive("tutorial_overlay_page", true);
				});
				this._level += 1;
				this.CheckEnhancement(this._level);
				this.CheckNextLevel(this._level);
				this.CheckPreviousLevel(this._level);
				this.UpdateProgressBar(this._level);
				this.UpdateGaugeEffect(this._level);
			}
			return;
		}
		
		
		this._level += 1;
		this.CheckEnhancement(this._level);
		this.CheckNextLevel(this._level);
		this.CheckPreviousLevel(this._level);
		this.UpdateProgressBar(this._level);
		this.UpdateGaugeEffect(this._level);
	}

	/// <summary>
	/// No lower bound is checked here; CheckPreviousLevel disables this button's collider at the
	/// real level, and the check below stops the call.
	/// </summary>
	public void OnMinusButtonClicked() {
		Debug.Log("OnMinusButtonClicked");
		if(MinusButton.GetComponent<BoxCollider>().enabled == false)
			return;
		
		this._level -= 1;
		this.CheckEnhancement(this._level);
		this.CheckNextLevel(this._level);
		this.CheckPreviousLevel(this._level);
		this.UpdateProgressBar(this._level);
		this.UpdateGaugeEffect(this._level);
	}

	/// <summary>
	/// ボタン：売却ボタンが押された場合
	/// </summary>
	public void OnSaleButtonClicked() {
		//売却ページへ遷移
		PageSwitchManager.Instance.SwitchPage(
			"unit_sale_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Normal,
			new UnitSalePretask()
		);
	}

	/// <summary>
	/// ボタン：進化ボタンが押された場合
	/// </summary>
	public void OnEvolveButtonClicked() {
		//素材選択ページへ遷移
		PageSwitchManager.Instance.SwitchPage(
			"evolution_material_card_selection_page", 
			PageSwitchManager.Effect.Loading, 
			PageSwitchManager.LoadType.Normal,
			new EnvolutionMaterialCardSelectionPagePretask()
		);
	}

	/// <summary>
	/// ボタン：強化ボタンが押された場合
	/// </summary>
	public void OnEnhanceButtonClicked() {
		//素材とのメーター数字を生成する
		UserDataModel userModel  = DataBase.Instance.GetModel<UserDataModel>();
		// Missing models abort before any input is blocked.
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (userModel == null || selectedModel == null){
			return;
		}		
		UnitSimpleModel unitModel = selectedModel.unitModel;

		// Same digit split as UpdateGaugeEffect, shown on the medium digit set for the enhance
		// effect.
		int levelUpValue = _level - unitModel.unitLevel;
		
		string value = levelUpValue.ToString();
		int[] nums = new int[value.Length];
		for (int i = 0; i < nums.Length; i++){
			nums[i] = int.Parse(value.Substring(i, 1));
		}
		
		int hundred = 0;
		int ten = 0;
		int one = 0;
		
		switch(nums.Length){
		case 3 :
			hundred = nums[0];
			ten = nums[1];
			one = nums[2];
			break;
		case 2 :
			hundred = 0;
			ten = nums[0];
			one = nums[1];
			break;
		case 1 :
			hundred = 0;
			ten = 0;
			one = nums[0];
			break;
		}


		NumM_Obj[0].renderer.material.mainTexture = Num_M[hundred];
		NumM_Obj[1].renderer.material.mainTexture = Num_M[ten];
		NumM_Obj[2].renderer.material.mainTexture = Num_M[one];

		// ボタン：強化ボタン操作を無効にする
		EnhanceButton.collider.enabled = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
		// Blocks all input on this page's UI camera; the power-up response handler restores the
		// mask.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		
		
		// Points to spend equal the target's exp threshold minus the unit's exp, the same figure
		// CheckEnhancement shows, e.g. 1200 − 1050 = 150.
		int totalGrowth = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, _level) - unitModel.unitExp;
		
		int timeStamp = DateTimeUtility.GetUnixTimeStampNow();
		
		string apiVal = string.Format(
			"/unit/power_up?unit_data_id={0}&unit_growth_point={1}&ts={2}", 
			unitModel.unitDataId,totalGrowth,timeStamp
		);

		
		// OnReceiveUnitPowerUpInfo handles the parsed reply; OnPowerUpFinish is the callback given
		// to StartConnection.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitPowerUpRes>(apiVal, this.OnReceiveUnitPowerUpInfo);
		BasicConnectionUtility.Instance.StartConnection(api, OnPowerUpFinish, PageSwitchManager.Effect.None);
		

	}

	/// <summary>
	/// ボタン：戻るボタンが押された場合
	/// </summary>
	public void OnReturnButtonClicked() {
		
		// Takes the last page from history, falling back to unit_top_page when the history is
		// empty.
		string prevPage = PageRoot.PeekHistory();
		if (prevPage == null){
			prevPage = "unit_top_page" ;

		}

		//ヒストリルートにdetailが入っていた場合は、detailへ戻す
		PageHistoryRuntimeModel historyModel = DataBase.Instance.GetModel<PageHistoryRuntimeModel>();
		if (historyModel != null){
			// A detail-page origin recorded in the history model overrides whatever the page stack
			// says.
			if (historyModel.fromPage == "unit_detail_page"){
				prevPage = "unit_detail_page";
			}
		}


		ConnectionTask task = null;
		// Only a return to the base selection page gets the enhancement pretask; every other
		// target loads unit detail data.
		if(prevPage == "enhancement_base_card_selection_page"){
			task = new EnhancementPagePretask();
		}else{
			//それ以外はunit_top_pageの場合はディテールに
			task = new UnitDetailPretask();		
		}


		// Asset bundles are kept loaded across this switch.
		task.SetUnloadAssetBundleAll(false);
			
		//前の画面へ戻る
		PageSwitchManager.Instance.SwitchPage(
			prevPage, 
			PageSwitchManager.Effect.Loading, 
			PageSwitchManager.LoadType.Clean,
			task
		);


		// The history entry is popped after the switch is requested.
		PageRoot.PopHistory();

	}
	
	
	/// <summary>
	/// Reopens base unit selection with a clean load.
	/// </summary>
	public void OnEnhancementUnitSelectButtonClicked() {
		PageSwitchManager.Instance.SwitchPage(
			"enhancement_base_card_selection_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new EnhancementPagePretask()
		);
	}
	
	

	/// <summary>
	/// ボタン：ヘルプボタンが押された場合
	/// </summary>
	public void OnHelpButtonClicked() {
		//ヘルプを表示
		HelpWindow.SetActive(true);
		
		//UI子要素をフェードイン演出
		UIWidget[] uiWidgetList = HelpWindow.GetComponentsInChildren<UIWidget>();
		// Runs as a coroutine so the fade plays across frames while the rest of this method
		// finishes at once.
		StartCoroutine(UIWidgetFadein(uiWidgetList));
		
		//ユニット表示を最前面に持ってくる
		ChangeUnitObjectDepth(100);
		
		//タップ無効化
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		// Cancels any long press in progress before disabling it, so holding plus cannot keep
		// stepping behind the help window. ChangeUnitObjectDepth(100) must be paired with the −100
		// in OnHelpCloseButtonClicked, or the depths drift.
		PlusButton.GetComponent<LongPressTrigger>().enabled = false;
		PlusButton.GetComponent<BoxCollider>().enabled = false;
		MinusButton.GetComponent<BoxCollider>().enabled = false;
		BaseChangeButton.GetComponent<BoxCollider>().enabled = false;
		EnhanceButton.GetComponent<BoxCollider>().enabled = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color = Color.white;
		

		HelpButton.SetActive(false);
		// Footer input is blocked while help is open; OnHelpCloseButtonClicked restores it.
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		


	}
	
	/// <summary>
	/// ボタン：ヘルプ画面の✕ボタンが押された場合
	/// </summary>
	public void OnHelpCloseButtonClicked() {
		//ヘルプ非表示
		HelpWindow.SetActive(false);
		
		//ユニット表示の深さを戻しておく 
		ChangeUnitObjectDepth(-100);
		
		//タップ有効化
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		// Colliders come back, but enhance is recomputed by CheckEnhancement instead of simply
		// being re-enabled.
		PlusButton.GetComponent<LongPressTrigger>().enabled = true;
		PlusButton.GetComponent<BoxCollider>().enabled = true;
		MinusButton.GetComponent<BoxCollider>().enabled = true;
		BaseChangeButton.GetComponent<BoxCollider>().enabled = true;
		//強化ボタンの可否 
		CheckEnhancement(_level);
		CheckNextLevel(_level);
		CheckPreviousLevel(_level);
		// The help-end tutorial status is sent on every close, not only inside the tutorial.
		TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementHelpEnd);
		
		HelpButton.SetActive(true);
		//footerMenuにeventを
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
	}
	
	/// <summary>
	/// Raises every widget's alpha in steps of 0.05, waiting between steps, which gives roughly
	/// twenty steps. When the next step would pass 1, alpha is set to 1 first, and the loop ends
	/// once alpha goes above 1.
	/// </summary>
	private IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList){
		
		float addAlpha = 0.05f;
		float waitTIme = 0.001f;
		
		float alpha = 0;
		
		while(alpha <= 1.0f){
			
			alpha = (1 < alpha + addAlpha) ? 1 : alpha;
			
			foreach(UIWidget widget in UIWidgetList){
				widget.alpha = alpha;
			}
			
			yield return new WaitForSeconds(waitTIme);
			
			alpha += addAlpha;
		}
		
		
		yield return null;
	}
	
	#endregion
	
	
	#region 処理系
	
	/// <summary>
	/// Target of the iTween onupdate message, found by its string name, so renaming it stops the
	/// bar from moving.
	/// </summary>
	private void plusCallBack(float newValue){
		slider.value = newValue;
	}
	
	/// <summary>
	/// Enables plus only when the next level is within the cap and both its exp threshold and gold
	/// cost are above zero; otherwise plus is disabled.
	/// </summary>
	public void CheckNextLevel(int now_level){
		var next = now_level + 1;

		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (selectedModel != null){
			UnitSimpleModel unitModel = selectedModel.unitModel;
			int maxLevel = unitModel.unitStatusMst.defaultMaxLevel + (unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel);
			if (next <= maxLevel){
				int exp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, next);
				// Gold is rarity × exp. A missing level table (exp 0) or a rarity of 0 therefore
				// disables plus as well.
				int gold = GetGoldByExp(unitModel.unitMst.rarity, exp);
				if (exp > 0 && gold > 0){
					PlusButton.GetComponent<LongPressTrigger>().enabled = true;
					PlusButton.collider.enabled = true;
					PlusButton.GetComponentInChildren<UISprite>().color = Color.white;
					return;
				}
			}
		} 

		//ターゲットが最高レベルの場合
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		PlusButton.GetComponent<LongPressTrigger>().enabled = false;
		PlusButton.collider.enabled = false;
		PlusButton.GetComponentInChildren<UISprite>().color = DisableColor;

	}


	public void CheckPreviousLevel(int now_level){
		int previous = now_level - 1;
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		// Example: with a real level of 10, now_level 11 gives previous 10 and enables minus;
		// now_level 10 gives 9 and disables it.
		if (selectedModel != null && previous > 0 && previous >= selectedModel.unitModel.unitLevel){
			MinusButton.collider.enabled = true;
			MinusButton.GetComponentInChildren<UISprite>().color = Color.white;
		} else {
			MinusButton.collider.enabled = false;
			MinusButton.GetComponentInChildren<UISprite>().color = DisableColor;
		}
	}


	/// <summary>
	/// 経験値とユーザステータスの情報から、強化ボタンの操作情報を更新する
	/// </summary>
	public void CheckEnhancement(int target_level){

		UserDataModel userModel  = DataBase.Instance.GetModel<UserDataModel>();
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		// Without models, enhance is disabled and no label is touched.
		if (selectedModel == null || userModel == null){
			EnhanceButton.collider.enabled = false;
			EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
			return;
		}
		UnitSimpleModel unitModel = selectedModel.unitModel;
		GrowupValueModel growupValueMst = UnitUnionMstModel.Get().growupValue;

		// Each stat is the growth curve at the target level plus the extension level times the
		// per-level bonus from UnitUnionMstModel; the int cast truncates fractions.
		int after_atk = (int)CaculateAtkGrowthExpression(unitModel, target_level) + (unitModel.extendAttackLv * growupValueMst.attack); 
		int after_def = (int)CaculateDefGrowthExpression(unitModel, target_level) + (unitModel.extendDefenseLv * growupValueMst.defense); 
		int after_hp = (int)CaculateHpGrowthExpression(unitModel, target_level) + (unitModel.extendHpLv * growupValueMst.hp);
		int remaining_exp = 0 ;
		int required_gold = 0;

		//ターゲットレベルが現ユニットレベルのときは0
		if (target_level == unitModel.unitLevel){
			// Staying at the real level costs nothing, even if the unit has spare exp.
			remaining_exp = required_gold = 0;
		}else{
			// Example: a threshold of 1200 with unitExp 1050 costs 150 points, and at rarity 3
			// that is 450 gold.
			remaining_exp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, target_level) - unitModel.unitExp;
			required_gold = GetGoldByExp(unitModel.unitMst.rarity, remaining_exp);
		}


		// The baseline comes from the labels Init wrote, not from the model.
		int prev_level = int.Parse(LabelLv.text.Substring(0, LabelLv.text.IndexOf("/")));
		int prev_atk = int.Parse(LabelAtk.text);
		int prev_def = int.Parse(LabelDef.text);		
		int prev_hp = int.Parse(LabelHp.text);

		int gtLv = unitModel.unitStatusMst.defaultMaxLevel + (unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel);

		if (target_level > prev_level){
			LabelAfterLv.text = string.Format("[FEB00A]{0}[-]/{1} [4ac11a](+{2})[-]",target_level, gtLv, target_level - prev_level);
		} else{
			LabelAfterLv.text = string.Format("{0}/{1}",target_level, gtLv );
		}

		if(after_atk > prev_atk){
			LabelAfterAtk.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", after_atk , after_atk - prev_atk);
		}else{
			LabelAfterAtk.text = after_atk.ToString();
		}

		if(after_def > prev_def){
			LabelAfterDef.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", after_def , after_def - prev_def);
		}else{
			LabelAfterDef.text = after_def.ToString();
		}

		if(after_hp > prev_hp){
			LabelAfterHp.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", after_hp , after_hp - prev_hp);
		}else{
			LabelAfterHp.text = after_hp.ToString();
		}

		// A shortfall only changes the colours and messages here; the enhance button is decided
		// separately below.
		if(remaining_exp > userModel.unitGrowthPoint){
			LabelConsumePoint.text = string.Format("消費強化 [ff0000]{0}[-]Pt", remaining_exp);
			PointSprite.spriteName = "icon_negative";
			PointLabel.text = "[ff0000]強化ポイントが足りません[-]";
		}else{
			LabelConsumePoint.text = string.Format("消費強化 [feb00a]{0}[-]Pt", remaining_exp);
			PointSprite.spriteName = "icon_positive";
			PointLabel.text = "[00ff00]強化ポイント OK[-]";
		}
			
		if(required_gold > userModel.virtualMoney){
			LabelConsumeGold.text = string.Format("[ff0000]{0}[-]",required_gold);
			GoldSprite.spriteName = "icon_negative";
			GoldLabel.text = "[ff0000]Goldが足りません[-]";
		}else{
			LabelConsumeGold.text = required_gold.ToString();
			GoldSprite.spriteName = "icon_positive";
			GoldLabel.text = "[00ff00]Gold OK[-]";
		}

		UpdateNextPoint(target_level);
		// Enhance needs a positive cost, enough points, enough gold and a target above the real
		// level. Any failure disables it.
		if(remaining_exp > 0 && remaining_exp <= userModel.unitGrowthPoint &&
		   required_gold > 0 && required_gold <= userModel.virtualMoney &&
		   target_level > unitModel.unitLevel){
			   EnhanceButton.collider.enabled = true;
			   EnhanceButton.GetComponentInChildren<UISprite>().color = Color.white;
		   }else{
			   EnhanceButton.collider.enabled = false;
			   EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
		   }
	}

	/// <summary>
	/// 現在の攻撃値に対して必要となるレベルの攻撃値を求めます。
	/// </summary>
	private float CaculateAtkGrowthExpression(UnitSimpleModel model ,int level) {
		// The three wrappers share growthFactor and growthLimitLevel and differ only in the stat
		// fields they pass.
		return CaculateGrowthExpressionBase(
			model.unitStatusMst.defaultAttack, model.unitStatusMst.maxAttack, model.unitStatusMst.addAttack,
			model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, model.limitBreakLevel );
	}

	private float CaculateDefGrowthExpression(UnitSimpleModel model ,int level) {
		return CaculateGrowthExpressionBase(
			model.unitStatusMst.defaultDefense, model.unitStatusMst.maxDefense, model.unitStatusMst.addDefense,
			model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, model.limitBreakLevel );
	}

	private float CaculateHpGrowthExpression(UnitSimpleModel model ,int level) {
		return CaculateGrowthExpressionBase(
			model.unitStatusMst.defaultHp, model.unitStatusMst.maxHp, model.unitStatusMst.addHp,
			model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, model.limitBreakLevel );
	}

	/// <summary>
	/// Computes min + (max − min) × ((level − 1) / (limit − 1))^factor + add × limit-break level.
	/// Example: min 100, max 500, factor 1, limit 50, level 25, add 10, limit break 2 gives 100 +
	/// 400 × 0.4898 + 20 ≈ 315.9.
	/// </summary>
	private float CaculateGrowthExpressionBase(int min_status, int max_status, int add_status, double factor, int limit_level, int current_level, int current_lb_level){
		return ((((max_status - min_status) * (Mathf.Pow(((float) (current_level - 1) / (float) (limit_level - 1)), (float) factor)))) + (float) min_status) + (add_status * current_lb_level);
	}

	/// <summary>
	/// 現在の経験値に対して必要となるレベルの経験値を求めます。
	/// </summary>
	private int GetExpByRankLevel(int rank , int level) {
		// Returns 0 when the level table model is missing, which callers treat as no cost and no
		// next level.
		LevelMstListModel mstModel = DataBase.Instance.GetModel<LevelMstListModel>();
		if (mstModel != null){
			return mstModel.GetExpByRankLevel(rank, level);
		}
		return 0;
	}

	/// <summary>
	/// 消費経験値
	/// </summary>
	private int GetGoldByExp(int rarity, int exp) {
		return rarity * exp;
	}
	
	/// <summary>
	/// 進化出来るかのチェック
	/// </summary>
	public bool CheckEvolution(UnitSimpleModel model) {
		// Returns false when there is no evolution target (id 0) or when majorCharacter is 1.
		if (model.unitMst.evolutionUnitId == 0) {
			return false;
		}
		if (model.unitMst.majorCharacter == 1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// ユニットのサムネイルを作製する
	/// </summary>
	/// <param name="unitModel">ユニットのマスターモデル</param>
	public GameObject CreateThumbnail(UnitSimpleModel unitModel) {

		//既に存在するユニットを削除する
		foreach( Transform child in this.UnitTrans ) {
			// Destroy takes effect at the end of the frame, so the old children still exist while
			// the new ones are added.
			Destroy(child.gameObject);
		}		
		GameObject thumbnail_base = GameObjectUtility.AddChild(UnitTrans.gameObject, this.UnitBase);
		GameObjectUtility.Reset(thumbnail_base);
		// The collider is turned off so the displayed unit does not catch taps meant for the page.
		thumbnail_base.collider.enabled = false;

		UnitBaseController ubc = thumbnail_base.GetComponent<UnitBaseController>();
		ubc.UnitModel = unitModel;
		ubc.isInSale = false;		//売却非表示
		ubc.Init();


		//ポップアップ表示用のユニットを削除して同様に作製
		foreach ( Transform child in PopupContents.transform ) {
			Destroy(child.gameObject);
		}
		// A second copy goes into the story popup, built the same way.
		GameObject popup_unit_base = GameObjectUtility.AddChild(PopupContents.gameObject, this.UnitBase);
		GameObjectUtility.Reset(popup_unit_base);
		popup_unit_base.collider.enabled = false;
		
		UnitBaseController mubc = popup_unit_base.GetComponent<UnitBaseController>();
		mubc.UnitModel = unitModel;
		mubc.isInSale = false;		//売却非表示
		mubc.Init();


		// Only the page thumbnail is returned; the popup copy stays under PopupContents.
		return thumbnail_base;
	}


	#endregion


	
	
	#region 通信系
	
	/// <summary>
	/// 通信結果：対象ユニットの強化データをセットする
	/// </summary>
	private void OnReceiveUnitPowerUpInfo(UnitPowerUpRes res) {

		// On success, the result is stored so ShowStoryPopup can read the story data later.
		if( res.header.IsSuccess() ) {

			//結果のユニットの保存
			DataBase.Instance.SetModel<UnitPowerUpDetailModel>(res.powerUp);
			
			//表示カードの更新を行う。
			this.EnhanceEffect.SetActive(true);
			// The footer is blocked for the 3.5-second effect; afterwards either the story popup
			// takes input or normal input is restored.
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			CoroutineUtility.Instance.WaitAndExecute(3.5f, () => {
				this.EnhanceEffect.SetActive(false);

				//通知　イベント進行があれば
				if (res.powerUp.eventOccurred){
					//解放情報の表示
					ShowStoryPopup();
				}else{
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				}
				
			});
			
			
			UserDataModel userModel  = DataBase.Instance.GetModel<UserDataModel>();
			UserDataModel usermodelnew = res.powerUp.user;
			// Only money and growth points are copied into the existing user model, which keeps
			// its other fields.
			if (userModel != null && usermodelnew != null){
				userModel.virtualMoney = usermodelnew.virtualMoney;
				userModel.unitGrowthPoint = usermodelnew.unitGrowthPoint;
			}

			

			// A new selected model is built from the server's unit so the Init call below shows
			// the post-enhance level and exp.
			GameObject unit = CreateThumbnail(res.powerUp.unitData);
			UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
			unitSelectedModel.unit = unit;
			unitSelectedModel.unitModel = res.powerUp.unitData;
			DataBase.Instance.SetModel(unitSelectedModel);

			//ユニット一覧ページで強化後の一覧を表示できるように
			if (DataBase.Instance.GetModel<UnitListModel> () != null) {
				// Marks the unit list for a refetch so it shows the enhanced values.
				DataBase.Instance.GetModel<UnitListModel> ().needGetApi = true;
			}

			//パーティ情報も初期化する。
			DataBase.Instance.SetModel<PartyModel[]> (null);

		} else {
			
			// On failure, input returns to this page's UI camera; no stats change, and Init resets
			// the screen.
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		
		// Runs on both paths immediately, before the delayed effect callback, and resets _level to
		// the unit's real level.
		Init();
		
	}

	/// <summary>
	/// Reads the UnitPowerUpDetailModel stored by OnReceiveUnitPowerUpInfo and shows its story
	/// text. Input is limited to the popup layer until OnStoryPopupCloseButtonClicked runs.
	/// </summary>
	private void ShowStoryPopup(){
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		UnitSelectedModel selectedModel  = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (selectedModel == null || selectedModel.unitModel == null || selectedModel.unitModel.unitMst == null){
			return;
		}


		UnitPowerUpDetailModel  powerUpModel = DataBase.Instance.GetModel<UnitPowerUpDetailModel>();
		UnitStoryMstModel storyModel = powerUpModel.unitStoryMst;
		
		PopupStoryLabel.text = storyModel.title;
		PopupMapLabel.text = storyModel.worldName;
		PopupAreaLabel.text = storyModel.areaName;


		StoryPopup.SetActive(true);
		
		if (NGUICamera != null){
			// Only widgets on the popup layer receive input while the popup is open.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}

		//footerMenuのfield_summaryを更新する
		FooterMenuUtility.RefreshFieldSummary();

		// Footer input stays blocked until the close handler restores it.
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	
	/// <summary>
	/// Hides the popup and returns input to the default layer and the footer.
	/// </summary>
	public void OnStoryPopupCloseButtonClicked () {
		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		StoryPopup.SetActive(false);

		if (NGUICamera != null){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}

		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);		
	}




	/// <summary>
	/// Acts only in the tutorial or after a tutorial enhance. On the first run it records
	/// completion and brings the overlay back after one second. On a later run it detaches plus and
	/// enhance and, 3.5 seconds after the status call, moves to the area page.
	/// </summary>
	private void OnPowerUpFinish() {
		if (TutorialManager.IsFirstEnhancement() || hasEnhanced){
			if (!hasEnhanced){
				hasEnhanced = true;
				//一時的にチュートリアル中の操作を制限解除する
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);
		
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd, (APIRequestBase api)=>{
					BasicConnectionUtility.Instance.StartConnection(api, ()=>{
						TutorialManager.ppt_id = 230;
						CoroutineUtility.Instance.WaitAndExecute(1f, ()=>{
							PageLoader.Instance.SetPageActive("tutorial_overlay_page", true);
						});				
					},PageSwitchManager.Effect.None);
				});
			}else{
				//チュートリアル中の操作を解除して次のページへ。
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);
				
				//Plusボタンのロングプレスの予約を取り消す
				PlusButton.GetComponent<LongPressTrigger>().ResetPress();
				PlusButton.GetComponent<LongPressTrigger>().enabled = false;
				//ボタン解除
				UnregistUIButton(PlusButton);
				UnregistUIButton(EnhanceButton);
				//通信
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd, (APIRequestBase api)=>{
					BasicConnectionUtility.Instance.StartConnection(api, ()=>{
						CoroutineUtility.Instance.WaitAndExecute(3.5f, ()=>{

							PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
						});
					},PageSwitchManager.Effect.None);
				});
				
			}
		}
	}
	
	
	#endregion
	
	/// <summary>
	/// Adds addDepth to every widget under UnitTrans; calling with +100 then −100 restores the
	/// original order.
	/// </summary>
	public void ChangeUnitObjectDepth(int addDepth){
		UIWidget[] uiwidgets = UnitTrans.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget uiwidget in uiwidgets){
			uiwidget.depth += addDepth;
		}
	}

	/// <summary>
	/// A long press steps one level like a click, then after 0.125 s disconnects the press.
	/// </summary>
	public void OnLongPressWithSenderForPlusButton(GameObject sender){
		this.OnPlusButtonClicked();
		StartCoroutine(ReEnablePlusButtonLongPress());
	}

	public void OnLongPressWithSenderForMinusButton(GameObject sender){
		this.OnMinusButtonClicked();
		StartCoroutine(ReEnableMinusButtonLongPress());
	}

	IEnumerator ReEnablePlusButtonLongPress(){
		yield return new WaitForSeconds(0.125f);
		PlusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}

	IEnumerator ReEnableMinusButtonLongPress(){
		yield return new WaitForSeconds(0.125f);
		MinusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}

	private void StartTutorialWhenIsNeeded(){
		// Opens the help window automatically during the help tutorial step.
		if (TutorialManager.IsFirstEnhancementHelp()){
			OnHelpButtonClicked();
		}
	}
	
}
