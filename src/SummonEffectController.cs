/*
 * Plays the summon result presentation and then leaves for the next page. On enable it reads the
 * selected summon type and the result from the DataBase singleton and spawns one jewel or point
 * object per result unit, a few frames apart. The public OnFinish and button handlers then chain
 * into a per-unit rarity presentation with the unit's 3D model and a row of stars. Two countdowns
 * share the work: SummonItemCount for spawned jewel or point objects and UnitItemCount for shown
 * units, and the current index is the unit count minus the counter. StopSummonEffect writes the
 * selected unit models back to the DataBase and switches page according to the summon type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャ演出コントローラー.
/// </summary>
public class SummonEffectController : UIControllerBase
{
	/// <summary>
	/// メインのガチャ演出オブジェクト.
	/// </summary>
	public GameObject SummonEffectObject;

	/// <summary>
	/// ジュエル演出オブジェクト.
	/// </summary>
	public GameObject JewelRootAnimation;

	/// <summary>
	/// ポイント演出オブジェクト.
	/// </summary>
	public GameObject PointRootAnimation;

#region Resoult Animation

	/// <summary>
	/// 確変演出オブジェクト.
	/// </summary>
	public GameObject KakuhenAnimation;

	/// <summary>
	/// 継演出オブジェクト.
	/// </summary>
	public GameObject KakuhenAnimationB;

	/// <summary>
	/// 光子郎演出オブジェクト.
	/// </summary>
	public GameObject KakuhenAnimationC;

	/// <summary>
	/// ラスト演出オブジェクト.
	/// </summary>
	public GameObject FlashLastAnimation;

	/// <summary>
	/// レアリティ演出オブジェクト.
	/// </summary>
	public GameObject ReraSterUnitAnimationBase;

	/// <summary>
	/// ユニットアニメーションのカウント.
	/// </summary>
	private int UnitItemCount;

	/// <summary>
	/// ユニットアニメーションのテンプレート.
	/// </summary>
	private GameObject unitAnimationInstance;
#endregion

#region Jewel And Point Animation

	/// <summary>
	/// ジュエル演出用ベースオブジェクト.
	/// </summary>
	public GameObject JewelAnimationBase;
	/// <summary>
	/// ポイント演出用ベースオブジェクト.
	/// </summary>
	public GameObject PointAnimationBase;

	/// <summary>
	/// LT変更演出オブジェクト.
	/// </summary>
	public GameObject ChangeLT;

	/// <summary>
	/// 白演出オブジェクト.
	/// </summary>
	public GameObject JewelShineA;

	/// <summary>
	/// 赤演出オブジェクト.
	/// </summary>
	public GameObject JewelShineB;

	/// <summary>
	/// 演出用ツメオブジェクト.
	/// </summary>
	public GameObject ResoultRoot;

	/// <summary>
	/// レア度用の星オブジェクト.
	/// </summary>
	public GameObject RareStarBase;

	/// <summary>
	/// レア度用の星オブジェクトグループ.
	/// </summary>
	public GameObject StarGroup;

	/// <summary>
	/// ジュエルオブジェクトの位置.
	/// </summary>
	public List<Vector3> JewelPositionList;

	/// <summary>
	/// ポイントオブジェクトの位置.
	/// </summary>
	public List<Vector3> PointPositionList;

#endregion

	/// <summary>
	/// 生成したオブジェクトを保存するリスト.
	/// </summary>
	List<GameObject> SummonItemObjectList;

	/// <summary>
	/// ガチャ演出用のオブジェクトカウント.
	/// </summary>
	int SummonItemCount;

	/// <summary>
	/// エフェクトが停止しているかのフラグ.
	/// </summary>
	bool IsEffectStop;

	/// <summary>
	/// ガチャ選択したモデル.
	/// </summary>
	SummonSelectedModel SummonSelected;

	/// <summary>
	/// ガチャ結果モデル.
	/// </summary>
	SummonResultModel SummonResult;

	/// <summary>
	/// ボタン.
	/// </summary>
	public GameObject Button;

	/// <summary>
	/// レアリティとプレハブリソース名対応表.
	/// </summary>
	Dictionary<int, string> rarityList = new Dictionary<int, string>
	{
		{ 3, "resoult_R" },
		{ 4, "resoult_SR" },
		{ 5, "resoult_UR" },
		{ 6, "resoult_LR" },
		{ 7, "resoult_GR" }
	};

	/// <summary>
	/// Awake.
	/// </summary>
	void Awake()
	{
		// When an error message is pending, the page returns to the summon top page and the rest
		// of the setup below is skipped.
		var errorModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();

		if (errorModel != null && errorModel.willShowMessage == true)
		{
			var pretask = new SummonTopPagePretask();

			Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask, null);
		}
		else
		{
			// The skip button ends the whole presentation through OnButtonClicked.
			if (Button != null)
			{
				// SkipButtonの登録
				RegistUIButton(Button, "OnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}

			SummonItemObjectList = new List<GameObject>();

			SummonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();	
			// UnitItemCount is set only here and not in OnEnable, so when OnButtonNextUnit re-runs
			// OnEnable the count carries over and the next unit is chosen: with 10 units and 3
			// shown, the count is 7 and the index is 10 - 7 = 3.
			UnitItemCount = SummonResult.summonResultUnitList.Length;
		}
	}

	/// <summary>
	/// OnEnable.
	/// </summary>
	void OnEnable()
	{
		// Visuals are reset before the models are read, so a repeated enable starts from hidden
		// objects.
		Init();

		SummonSelected = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
		SummonResult = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();

		//ユニット一覧はModelから削除しておく
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();

		// Without a result, nothing is spawned or shown.
		if (SummonResult == null)
		{
			return;
		}

		// During the first normal summon of the tutorial, the button is hidden so the presentation
		// cannot be cut short.
		if (TutorialManager.IsFirstNormalSummon())
		{
			Button.SetActive(false);
		}

		// Unlike UnitItemCount, this counter is reset on every enable, so all jewel or point
		// objects are spawned again each time.
		SummonItemCount = SummonResult.summonResultUnitList.Length;
		// Normal summons use the point objects and rare summons use the jewel objects plus a shine
		// choice. RareX10 also binds the button to OnButtonSkipEffect.
		switch (SummonSelected.type)
		{
			case SummonTopPageController.SummonType.Normal:
			case SummonTopPageController.SummonType.NormalX10:
				ShowPointRootAnimation();
				break;
			case SummonTopPageController.SummonType.RareX10:
				RegistUIButton(Button, "OnButtonSkipEffect", UIButtonMessage.Trigger.OnClick, 0.5f);

				ShowJewelRootAnimation();				
				ShowJewelShine();
				break;
			case SummonTopPageController.SummonType.Rare:
				ShowJewelRootAnimation();
				ShowJewelShine();
				break;
		}
	}

	/// <summary>
	/// Init.
	/// </summary>
	public void Init()
	{
		// Clearing the stop flag lets OnFinishUnitAnimation act again after an earlier
		// OnButtonClicked.
		IsEffectStop = false;

		JewelRootAnimation.SetActive(false);
		PointRootAnimation.SetActive(false);

		KakuhenAnimation.SetActive(false);
		KakuhenAnimationB.SetActive(false);
		KakuhenAnimationC.SetActive(false);

		FlashLastAnimation.SetActive(false);

		// Destroys the jewel or point objects from the previous run and starts a fresh list.
		ClearSummonItemObject();
		
		if (unitAnimationInstance != null)
		{
			// すでに生成されているユニットのオブジェクトは消しておく.
			Destroy(unitAnimationInstance);
		}

		// All rarity claw objects are hidden here. ShowReraSterUnitAnimation re-activates the one
		// that matches the unit.
		foreach (Transform child in ResoultRoot.transform)
		{
			child.gameObject.SetActive(false);
		}

		// Removes the stars left from the previous unit.
		GameObjectUtility.ClearChildren(StarGroup);
	}

	/// <summary>
	/// ジュエル用のルートアニメーションを表示します.
	/// </summary>
	public void ShowJewelRootAnimation()
	{
		JewelRootAnimation.SetActive(true);

		// ジュエル演出を追加.
		AddJewelAnimation();
	}

	/// <summary>
	/// ジュエル演出の白・赤演出 LT変更を表示.
	/// </summary>
	public void ShowJewelShine()
	{
		// The index is the unit about to be shown. Rarity 3 maps to jewelShine[0], so rarity 5
		// reads jewelShine[2]; the rarity must be at least 3 and within jewelShine's range.
		int index = SummonResult.summonResultUnitList.Length - UnitItemCount;
		int rarityIndex = SummonResult.summonResultUnitList[index].rarity - 3;

		int whiteResult = SummonResult.jewelShine[rarityIndex].white;
		int redResult = SummonResult.jewelShine[rarityIndex].red;
		int changeApiNoneResult = SummonResult.jewelShine[rarityIndex].lightningNone;
		int changeApiResult = SummonResult.jewelShine[rarityIndex].lightning;

		JewelShineA.SetActive(false);
		JewelShineB.SetActive(false);
		ChangeLT.SetActive(false);

		// Range with integer bounds excludes the maximum, so this is 0 or 1. It picks which comes
		// first: the lightning choice and then the colour, or the colour and then the lightning.
		int rand = UnityEngine.Random.Range(0, 2);

		if (rand == 0)
		{
			int[] changeApiList = { changeApiNoneResult, changeApiResult };
			// Index 0 of the returned pair means no lightning object and index 1 means the
			// lightning object is shown.
			int changeApiIndex = RandomUtility.RandomIndexUsingWeight(changeApiList);

			if (changeApiIndex == 0)
			{
				ChangeLT.SetActive(false);

				// Without lightning, the colour is chosen from this pair: index 0 shows the white
				// shine and index 1 the red shine.
				int[] shineList = { SummonResult.jewelShine[rarityIndex].lightningNoneWhite, SummonResult.jewelShine[rarityIndex].lightningNone };
				int shineIndex = RandomUtility.RandomIndexUsingWeight(shineList);

				if (shineIndex == 0)
				{
					JewelShineA.SetActive(true);
				}
				else
				{
					JewelShineB.SetActive(true);
				}
			}
			else
			{
				ChangeLT.SetActive(true);

				// With lightning, the colour comes from the lightning-specific pair instead.
				int[] shineList = { SummonResult.jewelShine[rarityIndex].lightningWhite, SummonResult.jewelShine[rarityIndex].lightningRed };
				int shineIndex = RandomUtility.RandomIndexUsingWeight(shineList);

				if (shineIndex == 0)
				{
					JewelShineA.SetActive(true);
				}
				else
				{
					JewelShineB.SetActive(true);
				}
			}
		}
		else
		{
			// Colour first: the white or red entry picks the shine, and that colour's own pair
			// then decides the lightning.
			int[] shineList = { whiteResult, redResult };
			int shineResult = RandomUtility.RandomIndexUsingWeight(shineList);

			if (shineResult == 0)
			{
				JewelShineA.SetActive(true);

				int[] changeApiList = { SummonResult.jewelShine[rarityIndex].whiteLightningNone, SummonResult.jewelShine[rarityIndex].whiteLightning };
				int lightningResult = RandomUtility.RandomIndexUsingWeight(changeApiList);

				// Index 0 leaves ChangeLT hidden, as it was set at the start of this method.
				if (lightningResult == 1)
				{
					ChangeLT.SetActive(true);
				}
			}
			else
			{
				JewelShineB.SetActive(true);

				int[] changeApiList = { SummonResult.jewelShine[rarityIndex].redLightningNone, SummonResult.jewelShine[rarityIndex].redLightning };
				int lightningResult = RandomUtility.RandomIndexUsingWeight(changeApiList);

				if (lightningResult == 1)
				{
					ChangeLT.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// ジュエル演出を追加します.
	/// </summary>
	public void AddJewelAnimation()
	{
		// The name uses the current list size in two digits (Jewel_00, Jewel_01, …), which
		// OnButtonSkipEffect looks up.
		GameObject jewelAnimation = GameObjectUtility.AddChild("Jewel_" + SummonItemObjectList.Count.ToString("00"), JewelRootAnimation, JewelAnimationBase);
		// The first call gets index 0 because SummonItemCount still equals the unit count.
		// JewelPositionList needs one entry per unit.
		int index = SummonResult.summonResultUnitList.Length - SummonItemCount;

		jewelAnimation.transform.position = JewelPositionList[index];
		jewelAnimation.SetActive(true);

		// オブジェクトをリストに加える.
		SummonItemObjectList.Add(jewelAnimation);

		// Each call spawns one object and reschedules itself 6 frames later until the counter
		// reaches 0. With 10 units, the tenth object appears 54 frames after the first.
		--SummonItemCount;

		// Addしていないジュエル演出があれば継続.
		if (SummonItemCount > 0)
		{
			// 一定の遅延をかけて実行する.
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(6, AddJewelAnimation);
		}

	}

	/// <summary>
	/// ポイント演出用のルートアニメーションを表示します.
	/// </summary>
	public void ShowPointRootAnimation()
	{
		PointRootAnimation.SetActive(true);

		// ポイント演出を追加.
		AddPointAnimation();
	}

	/// <summary>
	/// ポイント演出を追加します.
	/// </summary>
	public void AddPointAnimation()
	{
		// Same countdown as AddJewelAnimation, but under PointRootAnimation and placed from
		// PointPositionList; the objects keep the Jewel_ name prefix.
		GameObject pointAnimation = GameObjectUtility.AddChild("Jewel_" + SummonItemObjectList.Count.ToString("00"), PointRootAnimation, PointAnimationBase);
		int index = SummonResult.summonResultUnitList.Length - SummonItemCount;

		pointAnimation.transform.position = PointPositionList[index];
		pointAnimation.SetActive(true);

		// オブジェクトをリストに加える.
		SummonItemObjectList.Add(pointAnimation);

		--SummonItemCount;

		// Addしていないジュエル演出があれば継続.
		if (SummonItemCount > 0)
		{
			// 一定の遅延をかけて実行する.
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(6, AddPointAnimation);
		}
	}

	/// <summary>
	/// 生成したジュエル等のオブジェクトを削除します.
	/// </summary>
	public void ClearSummonItemObject()
	{
		// オブジェクト削除.
		if (SummonItemObjectList != null)
		{
			// Destroy in Unity takes effect at the end of the frame, so the objects may still
			// exist briefly after the list is replaced.
			foreach (GameObject o in SummonItemObjectList)
			{
				Destroy(o);
			}
		}

		// A fresh list is made even when none existed, so AddJewelAnimation and AddPointAnimation
		// can read its Count.
		SummonItemObjectList = new List<GameObject>();
	}

	/// <summary>
	/// レア度アニメーションを表示します.
	/// </summary>
	public void ShowReraSterUnitAnimation()
	{
		// Clearing the flag lets OnFinishUnitAnimation handle the end of this unit.
		IsEffectStop = false;

		// A new instance is made on each call. The previous one is destroyed by Init or by
		// OnFinishUnitAnimation.
		GameObject reraSterUnitAnimation = GameObjectUtility.AddChild("UnitAnimation", SummonEffectObject, ReraSterUnitAnimationBase);
		// The prefab must contain this path, or gameObject is read from a null result.
		GameObject unitBox = reraSterUnitAnimation.transform.FindChild("smn_unit_point/UnitBox").gameObject;
		// The index is read before UnitItemCount is decremented at the end, so each call shows the
		// next unit in list order.
		int index = SummonResult.summonResultUnitList.Length - UnitItemCount;

		// The unit's model comes from the lightcharacter bundle by its assetName, is placed under
		// UnitBox and reset to the local origin.
		var model = AssetbundleListModel.GetAssetbundleModel("lightcharacter", SummonResult.summonResultUnitList[index].assetName);
		var o = Instantiate(model.Assetbundle.mainAsset) as GameObject;
		o.transform.parent = unitBox.transform;
		GameObjectUtility.Reset(o);

		// ユニットの3Dモデルを簡易化.
		UIControllerUtility.SimplifyUnitObject(o, false);

		GameObjectUtility.ClearChildren(StarGroup);

		var rarity = SummonResult.summonResultUnitList[index].rarity;

		// 演出用ツメのレアリティごとの方ツメをアクティブにする.
		foreach (Transform child in ResoultRoot.transform)
		{
			child.gameObject.SetActive(false);
		}

		// Rarities without an entry in rarityList, such as 1 or 2, leave every claw hidden.
		if (rarityList.ContainsKey(rarity))
		{
			var resultName = rarityList[rarity];
			ResoultRoot.transform.FindChild(resultName).gameObject.SetActive(true);
		}

		// Starの生成.
		var offset = (rarity - 1) * -0.38f;
		// Stars are 0.76 apart and centred on zero through the offset: rarity 3 gives an offset of
		// -0.76 and positions -0.76, 0 and 0.76.
		for (var i = 0; i < rarity; i++)
		{
			var rareStar = GameObjectUtility.AddChild("rarestar" + i.ToString(), StarGroup, RareStarBase);
			GameObjectUtility.Reset(rareStar);
			rareStar.transform.localPosition = new Vector3(offset + 0.76f * i, 0, 0);

			SummonStarSprite ss = rareStar.GetComponent<SummonStarSprite>();
			// The argument grows by 4 per star (0, 4, 8, …), so each star gets a different value.
			ss.Show(i * 4);
		}
			
		reraSterUnitAnimation.SetActive(true);
		// Kept so that Init or OnFinishUnitAnimation can destroy it before the next unit.
		unitAnimationInstance = reraSterUnitAnimation;

		// For RareX10 the button is released while the unit plays. OnFinishUnitAnimation binds it
		// again to OnButtonNextUnit.
		if(SummonSelected.type == SummonTopPageController.SummonType.RareX10)
		{
			UnregistUIButton(Button);
		}

		// Decrementing after the work keeps index at length minus count for the unit just shown.
		--UnitItemCount;
	}

	/// <summary>
	/// 確変アニメーションを表示します.
	/// </summary>
	public void ShowKakuhenAnimation()
	{
		// Only rarities 4, 5 and 6 get a premium object, after which the unit waits for
		// OnFinishKakuhenAnimation. Any other rarity goes straight to the unit presentation.
		int index = SummonResult.summonResultUnitList.Length - UnitItemCount;

		// レアリティに応じて再生する演出を変える(更新の可能性あり).
		switch (SummonResult.summonResultUnitList[index].rarity)
		{
			case 4:
				KakuhenAnimation.SetActive(true);
				break;
			case 5:
				KakuhenAnimationB.SetActive(true);
				break;
			case 6:
				KakuhenAnimationC.SetActive(true);
				break;
			default:
				ShowReraSterUnitAnimation();
				break;
		}
	}

	/// <summary>
	/// ラスト演出を表示します.
	/// </summary>
	public void ShowFlashLastAnimation()
	{
		FlashLastAnimation.SetActive(true);
	}

	/// <summary>
	/// ジュエル演出のアニメーションが終了した時に呼ばれます.
	/// </summary>
	public void OnFinishRootAnimation()
	{
		// The result's premiumEffect flag decides whether the premium presentation comes before
		// the unit.
		if(SummonResult.premiumEffect)
		{
			// 確変演出表示.
			ShowKakuhenAnimation();
		}
		else
		{
			// ユニットの演出.
			ShowReraSterUnitAnimation();
		}
	}

	/// <summary>
	/// 確変演出アニメーション終了時に呼ばれます.
	/// </summary>
	public void OnFinishKakuhenAnimation()
	{
		// ユニットの演出.
		ShowReraSterUnitAnimation();

		// The unit is shown first and the premium objects are hidden a frame later. All three are
		// hidden because which one was active is not recorded.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		{
			// 確変演出非表示.
			KakuhenAnimation.SetActive(false);
			KakuhenAnimationB.SetActive(false);
			KakuhenAnimationC.SetActive(false);
		});
	}

	/// <summary>
	/// ユニットの演出が終了した時に呼ばれます.
	/// </summary>
	public void OnFinishUnitAnimation()
	{
		// 演出停止命令が出ていたら, アニメーション終了を無視.
		if (IsEffectStop == true)
		{
			// After OnButtonClicked has already stopped the effect, late finish calls are ignored
			// so StopSummonEffect is not reached again from here.
			return;
		}

		// RareX10 waits for the player through OnButtonNextUnit instead of advancing by itself.
		if (SummonSelected.type == SummonTopPageController.SummonType.RareX10)
		{
			RegistUIButton(Button, "OnButtonNextUnit", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		else
		{
			// 残りユニット数が 0 以上なら次を再生.
			if (UnitItemCount > 0)
			{
				// Other types advance on their own: the finished unit's instance is removed and
				// the next unit is shown until the count reaches 0.
				if (unitAnimationInstance != null)
				{
					// すでに生成されているユニットのオブジェクトは消しておく.
					Destroy(unitAnimationInstance);
				}

				// レア度演出.
				ShowReraSterUnitAnimation();
			}
			else
			{
				// 次のフレームまで待つと Animation の次のフレームのなんとかという Exception がでる.
				Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
				{
					// 全て終了したら呼び出し.
					StopSummonEffect();
				});
			}
		}
	}

	/// <summary>
	/// ラスト演出のアニメーションが終了時に呼ばれます.
	/// </summary>
	public void OnFinishFlashLastAnimation()
	{
		// ラスト演出非表示.

		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		{
			// Hidden one frame later, like the page switch below.
			FlashLastAnimation.SetActive(false);
		});

		// The page switch is also deferred one frame, so the hide above is queued first.
		Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
		{
			// 全て終了したら呼び出し.
			StopSummonEffect();
		});
	}

	/// <summary>
	/// Flashが表示されるフレーム
	/// 表示フレームを変えたら速い場合おかしくなるので気をつけよう
	/// </summary>
	public void OnUnityAnimationBeforeFlash(Animator animator)
	{
		// Only RareX10 jumps the animator: it replays anim_rarestar_unit with info.length as the
		// time argument and runs the finish handling at once, which binds the next-unit button.
		if (SummonSelected.type == SummonTopPageController.SummonType.RareX10)
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play("anim_rarestar_unit", 0, info.length);	//アニメーションをスキップ させる
			OnFinishUnitAnimation();
		}
	}

	/// <summary>
	/// 次のユニットボタンを押した時に呼び出されます.
	/// </summary>
	public void OnButtonNextUnit()
	{
		// With no units left the presentation ends. Otherwise OnEnable re-inits, respawns the
		// jewels and shows the shine for the unit at length minus UnitItemCount.
		if (UnitItemCount <= 0)
		{
			StopSummonEffect();
		}
		else
		{
			OnEnable();
		}
	}

	/// <summary>
	/// ガチャ演出を進めるボタン(10連ガチャの場合, 次のユニットへ).
	/// </summary>
	public void OnButtonSkipEffect()
	{
		// If any of these names is missing, the method returns before hiding or skipping anything.
		// Pressing before Jewel_04 exists, 24 frames after the first jewel, does nothing.
		string[] children = { "Jewel_00", "Jewel_01", "Jewel_02", "Jewel_03", "Jewel_04", "smn_jewel_base"};

		for (var i = 0; i < children.Length; i++)
		{
			var immediatelyObject = JewelRootAnimation.transform.FindChild(children[i]);

			if (immediatelyObject == null)
			{
				return;
			}

			var immediately = immediatelyObject.GetComponent<Animation>();
			// Setting the legacy Animation state's time to its length jumps that jewel to its
			// final frame.
			immediately["anim_smn_jewel_maseki"].time = immediately["anim_smn_jewel_maseki"].length;
		}

		// The shine, lightning and premium objects are hidden because the skip goes straight to
		// the unit.
		ChangeLT.SetActive(false);
		JewelShineA.SetActive(false);
		JewelShineB.SetActive(false);
		KakuhenAnimation.SetActive(false);
		KakuhenAnimationB.SetActive(false);
		KakuhenAnimationC.SetActive(false);

		var smnJewelBg = JewelRootAnimation.GetComponent<Animator>();
		AnimatorStateInfo info_smn_jewel_BG = smnJewelBg.GetCurrentAnimatorStateInfo(0);
		// The background animator is replayed at its state length to end it, and MS_MS_nomal
		// restarts at normalised time 0.15.
		smnJewelBg.Play("anim_smn_jewel_BG", 0, info_smn_jewel_BG.length);

		var msMsNomal = JewelRootAnimation.transform.FindChild("MS_MS_nomal").GetComponent<Animator>();
		msMsNomal.Play("anim_MS_nomal", 0, 0.15f);

		// This shows the current unit directly and bypasses the premium presentation.
		ShowReraSterUnitAnimation();

		// Further presses are ignored until OnFinishUnitAnimation binds the button again.
		UnregistUIButton(Button);
	}

	/// <summary>
	/// Called when [button clicked].
	/// </summary>
	public void OnButtonClicked()
	{
		// The flag is set before stopping so that finish calls still arriving from animations
		// return early.
		IsEffectStop = true;
		Button.SetActive(false);

		StopSummonEffect();
	}

	/// <summary>
	/// ガチャ演出を終了します.
	/// </summary>
	public void StopSummonEffect()
	{
		// The first new unit becomes the DataBase's UnitSelectedModel and later new units go into
		// allUnitResult; units that are not new are dropped. For example, [old, new A, new B]
		// gives A selected and the list [B].
		var allUnitResult = new List<UnitSelectedModel>();
		var isGotResult = false;
		foreach (UnitMstModel unitResult in this.SummonResult.summonResultUnitList)
		{
			var unitSelectedmodel = ScriptableObject.CreateInstance<UnitSelectedModel>();

			unitSelectedmodel.unitMstModel = unitResult;
			UnitSimpleModel model = ScriptableObject.CreateInstance<UnitSimpleModel>();
			model.unitMst = unitResult;
			unitSelectedmodel.unitModel = model;

			if (!isGotResult && unitResult.isNew)
			{
				isGotResult = true;
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedmodel);
			}
			else if (unitResult.isNew)
			{
				allUnitResult.Add(unitSelectedmodel);
			}
		}

		// A single result that is not new is still selected, so the detail page has a unit to
		// show.
		if (!isGotResult && this.SummonResult.summonResultUnitList.Length == 1)
		{
			var unitSelectedmodel = ScriptableObject.CreateInstance<UnitSelectedModel>();
			unitSelectedmodel.unitMstModel = this.SummonResult.summonResultUnitList[0];
			UnitSimpleModel model = ScriptableObject.CreateInstance<UnitSimpleModel>();
			model.unitMst = this.SummonResult.summonResultUnitList[0];
			unitSelectedmodel.unitModel = model;
			Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedmodel);
		}

		// The list is stored even when empty.
		Singleton<DataBase>.Instance.SetModel<List<UnitSelectedModel>>(allUnitResult);

		var summonSelectedModel = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
		var unitSelected = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();

		UnitDetailPageParamModel paramModel = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
		// The implicit bool of a Unity object is false for null or destroyed objects, so a fresh
		// parameter model is made in that case.
		if (!paramModel)
		{
			paramModel = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
		}
		paramModel.returnTo = PageName.None;
		Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(paramModel);

		// Rare and Normal go to the summon top page when the selected unit is a present and to
		// unit detail otherwise. NormalX10 goes to the unit list. RareX10 goes to detail only if a
		// new unit was found.
		switch (summonSelectedModel.type)
		{
			case SummonTopPageController.SummonType.Rare:
			case SummonTopPageController.SummonType.Normal:
				// The null check covers the case where no UnitSelectedModel is stored.
				if(unitSelected != null && unitSelected.unitMstModel.isPresent)
				{
					// 無料ガシャによる挙動.
					var pretask = new SummonTopPagePretask();
					Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask, null);
				}
				else
				{
					var pretask = new UnitDetailPretask(true);
					Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
				}
				break;

			case SummonTopPageController.SummonType.NormalX10:
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(true, 0));
				break;
			case SummonTopPageController.SummonType.RareX10:
				if (isGotResult)
				{
					var pretask = new UnitDetailPretask(true);
					Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
				}
				else
				{
					// The summon top parameters are cleared before returning there.
					Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(null);
					var pretask = new SummonTopPagePretask(null, true);
					Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
				}
				break;
			default:
				// Same routing as Rare and Normal, without the null check on unitSelected.
				if(unitSelected.unitMstModel.isPresent)
				{
					var pretask = new SummonTopPagePretask();

					Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask, null);
				}
				else
				{
					var pretask = new UnitDetailPretask(true);
					Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pretask);
				}
				break;
		}
	}
}
