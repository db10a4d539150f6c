/*
 * Lets a player spend a selected unit's accumulated extend points on extra HP, attack and defense
 * levels, and plays the result sequence after a union. The selected unit comes from the static
 * UnitListProperties.SelectedModel, and every label and button state is derived from it plus
 * pending per-stat level counts and cost stacks. Plus and minus clicks edit the pending state,
 * then recompute next-level costs, sums, labels and button enabling. The allocate button sends the
 * pending levels to the server; the response replaces SelectedModel and Init clears the pending
 * state. When the static playAnimation flag is set, Init also runs the union result sequence once.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitUnionPageController : UIControllerBase {
	public Color DisableColor;
	/// <summary>
	/// Read by Init and cleared right after use, so setting it before the page initialises plays
	/// the union result sequence exactly once; being static, it is shared by every instance.
	/// </summary>
	public static bool playAnimation = false;
	public UICamera NGUICamera;
	public GameObject UnitSelectButton;	// メインユニット選択部
	public GameObject HelpButton;		// ヘルプボタン
	public GameObject HelpCloseButton;	// ヘルプを閉じるボタン
	public GameObject FuriwakeButton;	// 割り振るボタン
	public GameObject UnionListButton;	// 素材一覧ボタン
	public GameObject ChengeButton;		// メインユニットを変更ボタン
	public GameObject UnitBase;
	public Transform UnitTrans;
	public GameObject HelpWindow;								// ヘルプウィンドウ
	public GameObject AnimationGroup;							// アニメーションをまとめたもの
	public GameObject Success, SuperSuccess, UltraSuccess;		// 各成功の字
	public GameObject SuccessBg, SuperSuccessBg, UltraSuccessBg;// 各成功の背景
	public GameObject EsotericSkillUpAnimationPref;				// 神秘スキルアップのアニメーション用プレハブ
	public GameObject SuperSkillUpAnimationPref;				// 超スキルアップのアニメーション用プレハブ
	/// <summary>
	/// Holds the skill-up objects cloned by ResultAnimationsReal; OnTouchScreenClicked destroys
	/// them before Init replaces the list, otherwise they would stay in the scene with no reference
	/// left.
	/// </summary>
	List<GameObject> _skillup_animation_prefs;					// スキルアップアニメーションのプレハブ
	/// <summary>
	/// Pending levels per stat, not yet sent to the server and added on top of the model's stored
	/// extend levels; they only drop when above zero, so they never go negative.
	/// </summary>
	private int _level_hp;										// hpレベル
	private int _level_attack;									// 攻撃レベル
	private int _level_defense;									// 防御レベル
	/// <summary>
	/// Cost of the next pending level per stat, looked up at stored level plus pending level by
	/// UpdateNextLevelExp.
	/// </summary>
	private int _hp_nextlv_exp;
	private int _attack_nextlv_exp;
	private int _defense_nextlv_exp;
	/// <summary>
	/// Each plus click pushes the cost of the level it adds, so a minus click pops exactly that
	/// cost back; stack depth always equals the matching _level_ count. Example: costs 100 then 150
	/// give a stack of 150 over 100 with sum 250, and one pop leaves 100.
	/// </summary>
	private Stack<int> _pass_out_hp_point;					// 振り分けた各パラメータのスタック
	private Stack<int> _pass_out_attack_point;
	private Stack<int> _pass_out_defense_point;
	/// <summary>
	/// Rebuilt from the stacks by UpdatePassOutValues on every change rather than adjusted in
	/// place.
	/// </summary>
	private int _pass_out_hp_point_sum;						// 振り分けた各パラメータ合計値
	private int _pass_out_attack_point_sum;
	private int _pass_out_defense_point_sum;
	private int _pass_out_sum;										// 振り分けた各パラメータ総合計値
	public GameObject LevelUpAnimation;
	public GameObject GaugeEffect1, GaugeEffect2, GaugeEffect3;
	public GameObject TouchScreenForAnimation;
	public UITexture HugeUnitTexture;
	public UILabel UnitName;
	public UIGradientLabel KillerLabel;
	public UIGradientLabel MysteryLabel;
	public UIGradientLabel UnionSkillLabel;
	public UIGradientLabel GenkaiLabel;
	public UIGradientLabel KillerUpLabel;
	public UIGradientLabel MysteryUpLabel;
	public UIGradientLabel UnionSkillUpLabel;
	public UIGradientLabel GenkaiUpLabel;
	/// <summary>
	/// PlusButtons and MinusButtons are indexed through typeIndex (attack 0, defense 1, HP 2), so
	/// the array order must follow that enum, not the HP, attack, defense order used for the
	/// labels.
	/// </summary>
	public GameObject[] PlusButtons;				// プラスボタン
	public GameObject[] MinusButtons;				// マイナスボタン
	public UILabel ExperiencePointLabel;			// 経験値のポイント
	public UILabel UseExpLabel;						// 利用できる経験値
	public UILabel CurrentExtendLevelSumLabel;		// 現在の合計レベル
	public UILabel ExtendLevelMaxLabel;				// 合計レベルの最大値
	public UILabel SuperSkillNumLabel;				// 超スキルのレベル
	public UILabel EsotericSkillNumLabel;			// 神秘スキルのレベル
	/// <summary>
	/// Each per-stat label array is indexed by labelIndex and needs at least seven entries.
	/// </summary>
	public UILabel[] LabelHp;						// Hpにおける各ラベル
	public UILabel[] LabelAttack;					// Attackにおける各ラベル
	public UILabel[] LabelDefense;					// Defenseにおける各ラベル
	/// <summary>
	/// Slot numbers within LabelHp, LabelAttack and LabelDefense.
	/// </summary>
	private enum labelIndex {
		VALUE = 0, CURRENT_LV = 1, BEFORE = 2, AFTER = 3,
		DIFF = 4, NEED_EXP = 5, ADD_LV = 6
	}
	private enum typeIndex {
		ATTACK = 0, DEFENSE = 1, HP = 2
	}
	public UILabel AttackLabel;						// 攻撃力か回復力ラベル
	public UILabel[] LabelLimitBreak;				// 限界突破ポップアップのラベル
	public GameObject LimitBreakPopup;				// 限界突破ポップアップ
	public GameObject LimitBreakPopupOkButton;		// 限界突破ポップアップのOKボタン
	public Color[] progressColorSettings;
	/// <summary>
	/// Every bar gets progressColorSettings and a completion callback in Awake, and is reset by
	/// Init.
	/// </summary>
	public ProgressbarController[] progressBars;

	/// <summary>
	/// Binds each assigned button to a handler named by string, so renaming a handler method also
	/// means changing its string here; the plus and minus arrays themselves must not be null.
	/// </summary>
	void Awake () {
		if(HelpCloseButton != null) {
			RegistUIButton(HelpCloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(UnionListButton != null) {
			RegistUIButton(UnionListButton, "OnUnitListButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(HelpButton != null) {
			RegistUIButton(HelpButton, "OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(UnitSelectButton != null){
			RegistUIButton(UnitSelectButton, "OnUnitChangeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(ChengeButton != null) {
			RegistUIButton(ChengeButton, "OnUnitChangeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(TouchScreenForAnimation != null) {
			RegistUIButton(TouchScreenForAnimation, "OnTouchScreenClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(FuriwakeButton != null) {
			RegistUIButton(FuriwakeButton, "OnFuriwakeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		if(LimitBreakPopupOkButton != null) {
			RegistUIButton(LimitBreakPopupOkButton, "OnLimitBreakPopupOkButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		foreach (var buttonObject in PlusButtons) {
			if(buttonObject != null) {
				RegistUIButton(buttonObject, "OnPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
		}
		foreach (var minusButton in MinusButtons) {
			if(minusButton != null) {
				RegistUIButton(minusButton, "OnMinusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
		}
		// Reads SelectedModel and the user data model on wake, so a unit must already be selected
		// before this component awakes.
		ExperiencePointLabel.text = UnitListProperties.SelectedModel.extendPoint.ToString();
		UseExpLabel.text = Singleton<DataBase>.Instance.GetModel<UserDataModel>().unitGrowthPoint.ToString();
		foreach (ProgressbarController progressbar in progressBars) {
			progressbar.setColorList(progressColorSettings);
			// The callback only logs a warning.
			progressbar.progressFinished += ProgressbarUpdateCallback;
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable() {
		// Rebuilds the unit thumbnail from the current SelectedModel each time the page becomes
		// active.
		GameObject unitThumbnail = CreateThumbnail ();
		SetAtlasTexture ();
	}

	/// <summary>
	/// Pending levels and stacks are zeroed before UpdateNextLevelExp, because the cost lookup adds
	/// the pending levels; CheckButtonEnabled then sees a zero sum and disables the allocate
	/// button. Called after each allocation and after the result screen is dismissed.
	/// </summary>
	public void Init() {
		_level_hp = 0;
		_level_attack = 0;
		_level_defense = 0;
		_pass_out_hp_point = new Stack<int>();
		_pass_out_attack_point = new Stack<int>();
		_pass_out_defense_point = new Stack<int>();
		_pass_out_hp_point_sum = 0;
		_pass_out_attack_point_sum = 0;
		_pass_out_defense_point_sum = 0;
		_pass_out_sum = 0;
		// Replacing the list drops references to earlier skill-up clones, which is why
		// OnTouchScreenClicked destroys them first.
		_skillup_animation_prefs = new List<GameObject>();
		UpdateNextLevelExp();
		UpdateUiElementGroup1();
		UpdateUiElementGroup2();
		// The total extend level cap depends only on the unit's rarity.
		ExtendLevelMaxLabel.text = string.Format("{0}", UnitUnionMstModel.getLimitLevel(UnitListProperties.SelectedModel.unitMst.rarity));
		// The caption reads recovery rather than attack when battleType equals 4.
		AttackLabel.text = UnitListProperties.SelectedModel.unitMst.battleType == 4 ? "回復力" : "攻撃力";
		foreach (ProgressbarController progressBar in progressBars) {
			progressBar.reset();
		}
		CheckButtonEnabled();
		AnimationGroup.SetActive(false);
		Success.SetActive(false);
		SuperSuccess.SetActive(false);
		UltraSuccess.SetActive(false);
		SuccessBg.SetActive(false);
		SuperSuccessBg.SetActive(false);
		UltraSuccessBg.SetActive(false);
		LimitBreakPopup.SetActive(false);
		GaugeEffect1.SetActive(false);
		GaugeEffect2.SetActive(false);
		GaugeEffect3.SetActive(false);
		// The result sequence runs last, after all effect objects have been hidden, so it starts
		// from a clean state.
		if(playAnimation) {
			AnimeUnionResult();
			playAnimation = false;
		}
	}

	/// <summary>
	/// 次にレベルが上がるのに必要な経験値を計算する。
	/// 経験値テーブルから次の経験値表示をして、すでに振り分けた必要経験値を差っ引いておく。
	/// </summary>
	void UpdateNextLevelExp() {
		// Looks up the cost at stored plus pending level, so it is the price of the level after
		// those already pending. Example: extendHpLv 3 with _level_hp 2 looks up level 5.
		_hp_nextlv_exp = UnitUnionMstModel.getNextLvExp (UnitExtendCostMstModel.TYPE.EXTEND_HP,
			UnitListProperties.SelectedModel.extendHpLv + _level_hp);
		_attack_nextlv_exp = UnitUnionMstModel.getNextLvExp (UnitExtendCostMstModel.TYPE.EXTEND_ATTACK,
			UnitListProperties.SelectedModel.extendAttackLv + _level_attack);
		_defense_nextlv_exp = UnitUnionMstModel.getNextLvExp (UnitExtendCostMstModel.TYPE.EXTEND_DEFENSE,
			UnitListProperties.SelectedModel.extendDefenseLv + _level_defense);
	}

	/// <summary>
	/// Must run after every push or pop and before CheckButtonEnabled, which reads _pass_out_sum;
	/// the stacks are summed over array copies.
	/// </summary>
	void UpdatePassOutValues() {
		_pass_out_hp_point_sum = 0;
		Array.ForEach(_pass_out_hp_point.ToArray(), i => _pass_out_hp_point_sum += i);
		_pass_out_attack_point_sum = 0;
		Array.ForEach(_pass_out_attack_point.ToArray(), i => _pass_out_attack_point_sum += i);
		_pass_out_defense_point_sum = 0;
		Array.ForEach(_pass_out_defense_point.ToArray(), i => _pass_out_defense_point_sum += i);
		_pass_out_sum = _pass_out_hp_point_sum + _pass_out_attack_point_sum + _pass_out_defense_point_sum;
	}

	/// <summary>
	/// ある操作において更新されないUIエレメント
	/// </summary>
	void UpdateUiElementGroup1() {
		// The current bonus is stored level times the per-level growth value. Example: extendHpLv
		// 4 with growupValue.hp 10 shows 40 in the BEFORE slot.
		int limitup_hp = UnitListProperties.SelectedModel.extendHpLv * UnitUnionMstModel.Get().growupValue.hp;
		int limitup_attack = UnitListProperties.SelectedModel.extendAttackLv * UnitUnionMstModel.Get().growupValue.attack;
		int limitup_defense = UnitListProperties.SelectedModel.extendDefenseLv * UnitUnionMstModel.Get().growupValue.defense;
		LabelHp[(int)labelIndex.VALUE].text = UnitListProperties.SelectedModel.hp.ToString();
		LabelAttack[(int)labelIndex.VALUE].text = UnitListProperties.SelectedModel.attack.ToString();
		LabelDefense[(int)labelIndex.VALUE].text = UnitListProperties.SelectedModel.defense.ToString();
		LabelHp[(int)labelIndex.CURRENT_LV].text = UnitListProperties.SelectedModel.extendHpLv.ToString();
		LabelAttack[(int)labelIndex.CURRENT_LV].text = UnitListProperties.SelectedModel.extendAttackLv.ToString();
		LabelDefense[(int)labelIndex.CURRENT_LV].text = UnitListProperties.SelectedModel.extendDefenseLv.ToString();
		CurrentExtendLevelSumLabel.text = string.Format("{0}",
			UnitListProperties.SelectedModel.extendHpLv +
			UnitListProperties.SelectedModel.extendAttackLv +
			UnitListProperties.SelectedModel.extendDefenseLv);
		LabelHp[(int)labelIndex.BEFORE].text = limitup_hp.ToString();
		LabelAttack[(int)labelIndex.BEFORE].text = limitup_attack.ToString();
		LabelDefense[(int)labelIndex.BEFORE].text = limitup_defense.ToString();
		ExperiencePointLabel.text = UnitListProperties.SelectedModel.extendPoint.ToString();
		UseExpLabel.text = Singleton<DataBase>.Instance.GetModel<UserDataModel>().unitGrowthPoint.ToString();
		// Shows a dash instead of the super skill level when unitMst.esotericSkillMstId is 0.
		SuperSkillNumLabel.text = UnitListProperties.SelectedModel.unitMst.esotericSkillMstId == 0 ? "-" :
			UnitListProperties.SelectedModel.unitSuperSkillLevel.ToString();
		EsotericSkillNumLabel.text = UnitListProperties.SelectedModel.unitEsotericSkillLevel.ToString();

	}

	/// <summary>
	/// 変更があったもののUIエレメント
	/// </summary>
	void UpdateUiElementGroup2() {
		// The projected bonus uses stored plus pending levels, wrapped in NGUI color markup.
		// Example: stored 4, pending 2 and growth 10 give 60.
		LabelHp[(int)labelIndex.AFTER].text =
			string.Format("[e8d003]{0}[-]",
			(UnitListProperties.SelectedModel.extendHpLv + _level_hp) * UnitUnionMstModel.Get().growupValue.hp);
		LabelAttack[(int)labelIndex.AFTER].text =
			string.Format("[e8d003]{0}[-]",
			(UnitListProperties.SelectedModel.extendAttackLv + _level_attack) * UnitUnionMstModel.Get().growupValue.attack);
		LabelDefense[(int)labelIndex.AFTER].text =
			string.Format("[e8d003]{0}[-]",
			(UnitListProperties.SelectedModel.extendDefenseLv + _level_defense) * UnitUnionMstModel.Get().growupValue.defense);
		// DIFF shows each stat's pending cost, NEED_EXP the price of its next level and ADD_LV the
		// count of pending levels.
		LabelHp[(int)labelIndex.DIFF].text = string.Format("経験値を[e8d003]{0}[-]振り分け中", _pass_out_hp_point_sum);
		LabelAttack[(int)labelIndex.DIFF].text = string.Format("経験値を[e8d003]{0}[-]振り分け中", _pass_out_attack_point_sum);
		LabelDefense[(int)labelIndex.DIFF].text = string.Format("経験値を[e8d003]{0}[-]振り分け中", _pass_out_defense_point_sum);
		LabelHp[(int)labelIndex.NEED_EXP].text = string.Format("必要な経験値{0}", _hp_nextlv_exp);
		LabelAttack[(int)labelIndex.NEED_EXP].text = string.Format("必要な経験値{0}", _attack_nextlv_exp);
		LabelDefense[(int)labelIndex.NEED_EXP].text = string.Format("必要な経験値{0}", _defense_nextlv_exp);
		LabelHp[(int)labelIndex.ADD_LV].text = string.Format("{0}Lv追加中", _level_hp);
		LabelAttack[(int)labelIndex.ADD_LV].text = string.Format("{0}Lv追加中", _level_attack);
		LabelDefense[(int)labelIndex.ADD_LV].text = string.Format("{0}Lv追加中", _level_defense);
	}

	//アニメーション消しと再表示
	public void OnTouchScreenClicked() {
		// Restores the footer layer, hides the result group and destroys the skill-up clones
		// before adopting the post-union unit; playAnimation was already cleared, so this Init
		// does not replay the sequence.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		AnimationGroup.SetActive(false);
		foreach (GameObject go in _skillup_animation_prefs) {
			UnityEngine.Object.Destroy(go);
		}
		UnitListProperties.SelectedModel = UnitUnionResultModel.Get().afterBaseUnitData;
		Init();
	}
	// 渡されたUIWidgetの再生
	IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList) {
		// Alpha rises 0.05 per step with a 0.001 s wait, which in practice is about one step per
		// frame.
		float addAlpha = 0.05f;
		float waitTIme = 0.001f;
		float alpha = 0.0f;
		while (alpha <= 1f) {
			// When the next step would pass 1, alpha is set to exactly 1 for this pass; the
			// following increment exceeds 1 and ends the loop, so the widgets finish fully opaque.
			alpha = 1f < alpha + addAlpha ? 1f : alpha;
			foreach (UIWidget widget in UIWidgetList) {
				widget.alpha = alpha;
			}
			yield return new WaitForSeconds(waitTIme);
			alpha += addAlpha;
		}
		yield return null;
	}

	/// <summary>
	/// Opens the unit list in material selection mode, keeping loaded asset bundles and textures;
	/// OnUnitChangeButtonClicked differs only in the base selection mode.
	/// </summary>
	public void OnUnitListButtonClicked() {
		UnitListPretask unitPretask = new UnitListPretask();
		unitPretask.SetUnloadAssetBundleAll (false);
		unitPretask.SetUnloadTextureAll (false, false);
		UnitListProperties.Mode = UnitListProperties.UnitListMode.UnionMaterialSelect;
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, unitPretask);
	}

	public void OnUnitChangeButtonClicked() {
		UnitListPretask unitPretask = new UnitListPretask();
		unitPretask.SetUnloadAssetBundleAll (false);
		unitPretask.SetUnloadTextureAll (false, false);
		UnitListProperties.Mode = UnitListProperties.UnitListMode.UnionBaseSelect;
		Singleton<PageSwitchManager>.Instance.SwitchPage("unit_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, unitPretask);
	}

	public void OnFuriwakeButtonClicked() {
		// Disables the allocate button and limits the camera's event mask to LAYER_NONE, so no UI
		// takes clicks while the request runs; the mask comes back in the error branch or at the
		// end of ShowLevelUpAnimation.
		SetFuriwakeButtonState(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		int now = DateTimeUtility.GetUnixTimeStampNow();
		// Sends the pending level counts, not point amounts, with a Unix timestamp.
		string param = string.Format ("/unit/devide_extend_point_into_status?unit_data_id={0}&add_hp_lv={1}&add_attack_lv={2}&add_defense_lv={3}&ts={4}",
			UnitListProperties.SelectedModel.unitDataId, _level_hp, _level_attack, _level_defense, now);
		MsgPackDataAPI devideConnection = MsgPackDataAPI.CreateConnection<UnitDivideExtendPointRes> (param, OnReceiveDevideExtendPointIntoStatusInfo);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(devideConnection, OnDevideExtendPointIntoStatusFinish);
	}

	/// <summary>
	/// On success the server's unit data becomes SelectedModel and the cached unit list and party
	/// models are removed; on failure only input is restored and the status logged, leaving the
	/// pending levels as they were.
	/// </summary>
	public void OnReceiveDevideExtendPointIntoStatusInfo(UnitDivideExtendPointRes res) {
		if (res.header.IsSuccess()) {
			UnitListProperties.SelectedModel = res.unitData;
			//キャッシュしているものを削除
			Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
			Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		} else {
			// 通信エラーはエラーメッセージへ
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Runs after the response handler; Init zeroes the pending levels and redraws from
	/// SelectedModel, which after a successful response holds the server's updated unit.
	/// </summary>
	public void OnDevideExtendPointIntoStatusFinish() {
		StartCoroutine(ShowLevelUpAnimation());
		Init();
	}

	public void OnLimitBreakPopupOkButtonClicked() {
		LimitBreakPopup.SetActive(false);
	}

	/// <summary>
	/// Blocks input, waits frame by frame while the Animation component is playing, waits one more
	/// second, then hides the effect and restores the default event mask.
	/// </summary>
	IEnumerator ShowLevelUpAnimation() {
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		LevelUpAnimation.SetActive(true);
		Animation anim = LevelUpAnimation.GetComponent<Animation>();
		while(anim.isPlaying) {
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1.0f);
		LevelUpAnimation.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Fades in every widget under the help window and hides the help button, routing footer events
	/// away until OnHelpCloseButtonClicked restores both footer settings.
	/// </summary>
	public void OnHelpButtonClicked () {
		HelpWindow.SetActive(true);
		UIWidget[] helpChildrenwidgets = HelpWindow.GetComponentsInChildren<UIWidget>();
		StartCoroutine(UIWidgetFadein(helpChildrenwidgets));
		HelpButton.SetActive(false);
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	public void OnHelpCloseButtonClicked () {
		HelpWindow.SetActive(false);
		HelpButton.SetActive(true);
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so clearing children while iterating UnitTrans
	/// is fine; the new thumbnail has its collider off so it takes no clicks.
	/// </summary>
	public GameObject CreateThumbnail() {
		foreach (Transform child in UnitTrans) {
			GameObject.Destroy(child.gameObject);
		}
		GameObject instance = GameObjectUtility.AddChild(UnitTrans.gameObject, UnitBase);
		GameObjectUtility.Reset(instance);
		instance.collider.enabled = false;
		UnitBaseController controller = instance.GetComponent<UnitBaseController>();
		controller.UnitModel = UnitListProperties.SelectedModel;
		controller.isInSale = false;
		controller.isParty = false;
		controller.isLeader = false;
		controller.Init();
		return instance;
	}

	/// <summary>
	/// Compares BeforeSelectedModel with the union result's afterBaseUnitData, marking any raised
	/// value with color markup; with no result model it logs and returns before touching any label.
	/// </summary>
	public void AnimeUnionResult() {
		if(UnitUnionResultModel.Get() == null) {
			Debug.LogError("統合結果レスポンスが存在していない");
			return;
		}
		// When the full-size texture is not found, the previous texture stays on HugeUnitTexture.
		TextureModel texureModel = TextureListModel.GetTextureModel ("unit/full", UnitUnionResultModel.Get().afterBaseUnitData.unitMst.img + ".png");
		if (texureModel != null) {
			HugeUnitTexture.mainTexture = texureModel.Texture;
		}
		UnitName.text = UnitUnionResultModel.Get().afterBaseUnitData.unitMst.name;
		UnionSkillLabel.text = UnitListProperties.BeforeSelectedModel.extendPoint.ToString();
		if (UnitUnionResultModel.Get().afterBaseUnitData.extendPoint > UnitListProperties.BeforeSelectedModel.extendPoint) {
			UnionSkillUpLabel.text = string.Format("[4ac11a]{0}[-]", UnitUnionResultModel.Get().afterBaseUnitData.extendPoint);
		}
		else {
			UnionSkillUpLabel.text = UnitUnionResultModel.Get().afterBaseUnitData.extendPoint.ToString();
		}
		MysteryLabel.text = UnitListProperties.BeforeSelectedModel.unitEsotericSkillLevel.ToString();
		if (UnitUnionResultModel.Get().afterBaseUnitData.unitEsotericSkillLevel > UnitListProperties.BeforeSelectedModel.unitEsotericSkillLevel) {
			MysteryUpLabel.text = string.Format("[4ac11a]{0}[-]", UnitUnionResultModel.Get().afterBaseUnitData.unitEsotericSkillLevel);
		}
		else {
			MysteryUpLabel.text = UnitUnionResultModel.Get().afterBaseUnitData.unitEsotericSkillLevel.ToString();
		}
		KillerLabel.text = UnitListProperties.BeforeSelectedModel.unitSuperSkillLevel.ToString();
		if (UnitUnionResultModel.Get().afterBaseUnitData.unitSuperSkillLevel > UnitListProperties.BeforeSelectedModel.unitSuperSkillLevel) {
			KillerUpLabel.text = string.Format("[4ac11a]{0}[-]", UnitUnionResultModel.Get().afterBaseUnitData.unitSuperSkillLevel);
		}
		else {
			KillerUpLabel.text = UnitUnionResultModel.Get().afterBaseUnitData.unitSuperSkillLevel.ToString();
		}
		GenkaiLabel.text = UnitListProperties.BeforeSelectedModel.limitBreakLevel.ToString();
		// Only a raised limit break level fills and opens the popup, which ResultAnimationsReal
		// then waits on.
		if (UnitUnionResultModel.Get().afterBaseUnitData.limitBreakLevel > UnitListProperties.BeforeSelectedModel.limitBreakLevel) {
			GenkaiUpLabel.text = string.Format("[4ac11a]{0}[-]", UnitUnionResultModel.Get().afterBaseUnitData.limitBreakLevel);
			//ポップアップの用意
			UnitSimpleModel beforeModel = UnitListProperties.BeforeSelectedModel;
			UnitSimpleModel afterModel = UnitUnionResultModel.Get().afterBaseUnitData;
			SetLimitbreakLabelWithFormat(LabelLimitBreak[0], afterModel.limitBreakLevel, beforeModel.limitBreakLevel);
			// Max level is defaultMaxLevel plus limitBreakLevel times addLevel. Example: 50 + 2 ×
			// 5 = 60 after against 50 + 1 × 5 = 55 before shows +5.
			SetLimitbreakLabelWithFormat(LabelLimitBreak[1],
				afterModel.unitStatusMst.defaultMaxLevel + (afterModel.limitBreakLevel * afterModel.unitStatusMst.addLevel),
				beforeModel.unitStatusMst.defaultMaxLevel + (beforeModel.limitBreakLevel * beforeModel.unitStatusMst.addLevel));
			SetLimitbreakLabelWithFormat(LabelLimitBreak[2], afterModel.attack, beforeModel.attack);
			SetLimitbreakLabelWithFormat(LabelLimitBreak[3], afterModel.defense, beforeModel.defense);
			SetLimitbreakLabelWithFormat(LabelLimitBreak[4], afterModel.hp, beforeModel.hp);
			// Prices are compared against 0, so a positive price shows as +price and a zero price
			// as "0".
			SetLimitbreakLabelWithFormat(LabelLimitBreak[5], UnitUnionResultModel.GetLimitBreakPrice().unitGrowthPoint, 0);
			SetLimitbreakLabelWithFormat(LabelLimitBreak[6], UnitUnionResultModel.GetLimitBreakPrice().virtualMoney, 0);
			SetLimitbreakLabelWithFormat(LabelLimitBreak[7], UnitUnionResultModel.GetLimitBreakPrice().medal, 0);
			// The popup thumbnail sits under the first child's "Unit" object, moved with its
			// children to the 2D popup layer, and shows SelectedModel.
			Transform unitTrans = LimitBreakPopup.transform.GetChild(0).FindChild("Unit").transform;
			foreach (Transform child in unitTrans) {
				GameObject.Destroy(child.gameObject);
			}
			GameObject instance = GameObjectUtility.AddChild(unitTrans.gameObject, UnitBase);
			GameObjectUtility.Reset(instance);
			GameObjectUtility.SetLayerRecursively(instance, Config.LAYER_2DPOPUP);
			instance.collider.enabled = false;
			UnitBaseController controller = instance.GetComponent<UnitBaseController>();
			controller.UnitModel = UnitListProperties.SelectedModel;
			controller.isInSale = false;
			controller.isParty = false;
			controller.isLeader = false;
			controller.Init();
			LimitBreakPopup.SetActive(true);
		}
		else {
			GenkaiUpLabel.text = UnitUnionResultModel.Get().afterBaseUnitData.limitBreakLevel.ToString();
		}
		
		StartCoroutine(ResultAnimationsReal());
	}

	/// <summary>
	/// Writes the increase with a plus sign and color markup, or "0" when the value stayed the same
	/// or fell. Example: 60 after 55 gives "+5".
	/// </summary>
	void SetLimitbreakLabelWithFormat(UILabel label, int afterValue, int beforeValue) {
		if(afterValue > beforeValue) {
			label.text = string.Format("[4ac11a]+{0}[-]", afterValue - beforeValue);
		}
		else {
			label.text = "0";
		}
	}

	IEnumerator ResultAnimationsReal() {
		//限界突破ポップアップが消されるのをまつ
		while(LimitBreakPopup.activeSelf) {
			yield return 0;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		AnimationGroup.SetActive(true);
		// A factor type outside the three listed cases shows no success text.
		switch (UnitUnionResultModel.Get().successFactor.eType) {
		case SuccessFactorModel.Type.SUCCESS:
			Success.SetActive(true);
			SuccessBg.SetActive(true);
			break;
		case SuccessFactorModel.Type.SUPER_SUCCESS:
			SuperSuccess.SetActive(true);
			SuperSuccessBg.SetActive(true);
			break;
		case SuccessFactorModel.Type.ULTRA_SUCCESS:
			UltraSuccess.SetActive(true);
			UltraSuccessBg.SetActive(true);
			break;
		}
		// After two seconds, clones one super skill-up effect per added level and then one
		// esoteric effect, 0.5 s apart. Example: super.add 2 and esoteric.add 1 spawn at 2.0, 2.5
		// and 3.0 s.
		yield return new WaitForSeconds(2);
		for (int i=0; i<UnitUnionResultModel.Get().dividedSkillValue.super.add; i++) {
			// Each clone takes the template's position and parent and is tracked for later
			// destruction.
			GameObject go= UnityEngine.Object.Instantiate(SuperSkillUpAnimationPref, SuperSkillUpAnimationPref.transform.position, Quaternion.identity) as GameObject;
			go.transform.parent = SuperSkillUpAnimationPref.transform.parent;
			go.SetActive(true);
			_skillup_animation_prefs.Add(go);
			yield return new WaitForSeconds(0.5f);
		}
		for (int i=0; i<UnitUnionResultModel.Get().dividedSkillValue.esoteric.add; i++) {
			GameObject go = UnityEngine.Object.Instantiate(EsotericSkillUpAnimationPref, EsotericSkillUpAnimationPref.transform.position, Quaternion.identity) as GameObject;
			go.transform.parent = EsotericSkillUpAnimationPref.transform.parent;
			go.SetActive(true);
			_skillup_animation_prefs.Add(go);
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// 各パラメータ上昇ボタン：クリックイベント
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnPlusButtonClicked (GameObject sender) {
		// Every gauge effect is hidden first, so at most one shows after the click.
		GaugeEffect1.SetActive(false);
		GaugeEffect2.SetActive(false);
		GaugeEffect3.SetActive(false);
		// Ignores clicks on a button whose collider CheckButtonEnabled turned off; this matters
		// for the long-press path, which calls in directly.
		if(!sender.GetComponent<BoxCollider>().enabled) {
			return;
		}
		switch(sender.name) {
			case "Button_Plus_Hp":
				// The cost is pushed before the level rises, so the stack holds the price of the
				// level being added; UpdateNextLevelExp then looks up the following level.
				_pass_out_hp_point.Push(_hp_nextlv_exp);
				_level_hp++;
				GaugeEffect1.SetActive(true);
				break;
			case "Button_Plus_Attack":
				_pass_out_attack_point.Push(_attack_nextlv_exp);
				_level_attack++;
				GaugeEffect2.SetActive(true);
				break;
			case "Button_Plus_Defense":
				_pass_out_defense_point.Push(_defense_nextlv_exp);
				_level_defense++;
				GaugeEffect3.SetActive(true);
				break;
		}
		// The progress bar is found as a sibling named "Progress_Bar_Pt" and advances after the
		// switch on the button's object name.
		ProgressbarController controller = sender.transform.parent.FindChild("Progress_Bar_Pt").GetComponent<ProgressbarController>();
		controller.upProgress();
		UpdateNextLevelExp();
		UpdatePassOutValues();
		UpdateUiElementGroup2();
		CheckButtonEnabled();
	}

	/// <summary>
	/// 各パラメータ下降ボタン：クリックイベント
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnMinusButtonClicked (GameObject sender) {
		GaugeEffect1.SetActive(false);
		GaugeEffect2.SetActive(false);
		GaugeEffect3.SetActive(false);
		if(!sender.GetComponent<BoxCollider>().enabled) {
			return;
		}
		switch(sender.name) {
			case "Button_Minus_Hp":
				// Pops only when a level is pending, keeping stack depth equal to the level count;
				// the gauge effect stays only while pending levels remain.
				if (_level_hp > 0) {
					_pass_out_hp_point.Pop();
					_level_hp--;
				}
				if(_level_hp > 0) {
					GaugeEffect1.SetActive(true);
				}
				break;
			case "Button_Minus_Attack":
				if (_level_attack > 0) {
					_pass_out_attack_point.Pop();
					_level_attack--;
				}
				if(_level_attack > 0) {
					GaugeEffect2.SetActive(true);
				}
				break;
			case "Button_Minus_Defense":
				if (_level_defense > 0) {
					_pass_out_defense_point.Pop();
					_level_defense--;
				}
				if(_level_defense > 0) {
					GaugeEffect3.SetActive(true);
				}
				break;
		}
		// Sums and next costs are independent, so their order differs from the plus handler
		// without any effect.
		ProgressbarController controller = sender.transform.parent.FindChild("Progress_Bar_Pt").GetComponent<ProgressbarController>();
		controller.downProgress();
		UpdatePassOutValues();
		UpdateNextLevelExp();
		UpdateUiElementGroup2();
		CheckButtonEnabled();
	}

	private void ProgressbarUpdateCallback () {
		Debug.LogWarning("ProgressbarUpdateCallback");
	}

	/// <summary>
	/// Applies one normal click, then after 0.125 s calls DisconnectLongPress on the sender's
	/// LongPressTrigger.
	/// </summary>
	public void OnLongPressWithSenderForPlusButton(GameObject sender) {
		OnPlusButtonClicked(sender);
		StartCoroutine(ReEnablePlusButtonLongPress(sender));
	}

	public void OnLongPressWithSenderForMinusButton(GameObject sender) {
		OnMinusButtonClicked(sender);
		StartCoroutine(ReEnableMinusButtonLongPress(sender));
	}

	IEnumerator ReEnablePlusButtonLongPress(GameObject sender) {
		yield return new WaitForSeconds(0.125f);
		sender.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}

	IEnumerator ReEnableMinusButtonLongPress(GameObject sender) {
		yield return new WaitForSeconds(0.125f);
		sender.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}

	/// <summary>
	/// 各ボタンを表示非表示
	/// </summary>
	public void CheckButtonEnabled() {
		//マイナスボタン
		if(_level_hp == 0) {
			MinusButtons[(int)typeIndex.HP].collider.enabled = false;
			MinusButtons[(int)typeIndex.HP].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			MinusButtons[(int)typeIndex.HP].collider.enabled = true;
			MinusButtons[(int)typeIndex.HP].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if(_level_attack == 0) {
			MinusButtons[(int)typeIndex.ATTACK].collider.enabled = false;
			MinusButtons[(int)typeIndex.ATTACK].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			MinusButtons[(int)typeIndex.ATTACK].collider.enabled = true;
			MinusButtons[(int)typeIndex.ATTACK].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if(_level_defense == 0) {
			MinusButtons[(int)typeIndex.DEFENSE].collider.enabled = false;
			MinusButtons[(int)typeIndex.DEFENSE].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			MinusButtons[(int)typeIndex.DEFENSE].collider.enabled = true;
			MinusButtons[(int)typeIndex.DEFENSE].GetComponentInChildren<UISprite>().color = Color.white;
		}
		//プラスボタン
		int extendLevel = UnitListProperties.SelectedModel.extendHpLv + UnitListProperties.SelectedModel.extendAttackLv + UnitListProperties.SelectedModel.extendDefenseLv;
		int addExtendLevel = _level_hp + _level_defense + _level_attack;
		// Reaching the cap disables all three plus buttons together, whatever points remain.
		bool isExtendMax = (extendLevel + addExtendLevel >= UnitUnionMstModel.getLimitLevel(UnitListProperties.SelectedModel.unitMst.rarity));
		if (_pass_out_sum + _hp_nextlv_exp > UnitListProperties.SelectedModel.extendPoint || isExtendMax) {
			PlusButtons[(int)typeIndex.HP].collider.enabled = false;
			PlusButtons[(int)typeIndex.HP].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			PlusButtons[(int)typeIndex.HP].collider.enabled = true;
			PlusButtons[(int)typeIndex.HP].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (_pass_out_sum + _attack_nextlv_exp > UnitListProperties.SelectedModel.extendPoint || isExtendMax) {
			PlusButtons[(int)typeIndex.ATTACK].collider.enabled = false;
			PlusButtons[(int)typeIndex.ATTACK].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			PlusButtons[(int)typeIndex.ATTACK].collider.enabled = true;
			PlusButtons[(int)typeIndex.ATTACK].GetComponentInChildren<UISprite>().color = Color.white;
		}
		if (_pass_out_sum + _defense_nextlv_exp > UnitListProperties.SelectedModel.extendPoint || isExtendMax) {
			PlusButtons[(int)typeIndex.DEFENSE].collider.enabled = false;
			PlusButtons[(int)typeIndex.DEFENSE].GetComponentInChildren<UISprite>().color = DisableColor;
		} else {
			PlusButtons[(int)typeIndex.DEFENSE].collider.enabled = true;
			PlusButtons[(int)typeIndex.DEFENSE].GetComponentInChildren<UISprite>().color = Color.white;
		}
		//振り分けボタン
		if(_pass_out_sum == 0) {
			SetFuriwakeButtonState(false);
		}
		else {
			SetFuriwakeButtonState(true);
		}
	}

	/// <summary>
	/// Toggles the collider that takes clicks and tints both the sprite and the gradient label to
	/// match.
	/// </summary>
	void SetFuriwakeButtonState(bool state) {
		if (state) {
			FuriwakeButton.collider.enabled = true;
			FuriwakeButton.GetComponentInChildren<UISprite>().color = Color.white;
			FuriwakeButton.GetComponentInChildren<UIGradientLabel>().color = Color.white;
		} else {
			FuriwakeButton.collider.enabled = false;
			FuriwakeButton.GetComponentInChildren<UISprite>().color = DisableColor;
			FuriwakeButton.GetComponentInChildren<UIGradientLabel>().color = DisableColor;
		}
	}
}
