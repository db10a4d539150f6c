/*
 * Fills in one face frame of the party selection screen from the PartyUnitModel in `model`. Update
 * calls Init once while `_init` is false, so setting `_init` back to false redraws the frame. Init
 * passes the model to the status child, picks the battle-type and rarity sprites, then chooses
 * partner, leader or normal background styling. It then rebuilds the character art under UnitRoot
 * and shows the limit-break and awakening icons. After a delay, ButtonRegistration makes the frame
 * clickable. OnSelfClicked saves the selected unit and the current party index, then switches to
 * the unit detail page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/*----------------------------------------------------------
	[PartySelectBaseController]

	パーティー選択に使用している顔枠

-----------------------------------------------------------*/
public class PartySelectBaseController : UIControllerBase
{
	/*----------------------------------------------------------
		[パブリック変数]

	-----------------------------------------------------------*/
	public UISprite PartnerBg;				// フレンド用背景

	public UISprite LeaderBg;				// リーダー用背景

	public UISprite NormalBg;				// 通常用背景

	public UISprite BGSprite;				// 最背面の背景

	public string NormalBG;

	public string FriendBG;

	public string LeaderBG;

	public GameObject LeaderIcon;			// リーダーマーク

	public GameObject PartnerIcon;			// フレンドマーク

	public GameObject Status;				// キャラクターステータス

	public GameObject ShineAnime;			// キラつくキラキラ

	public UISprite AttributeSprite;		// 属性

	public GameObject UnitRoot;				// キャラ絵

	public UISprite StarSprite;				// レベルの星

	/// <summary>
	/// Copied from the model in Init; a value above zero selects the star sprite prefix and sets
	/// how many MaterialIconSprite entries are shown.
	/// </summary>
	private int evolutionLevel;				// 覚醒段階

	public UISprite[] MaterialIconSprite;	// 第二段階のアイコン

	public UISprite[] LimitIconSprite;		// リミットブレイクのアイコン

	public UISprite BattleTypeSprite;		// 戦闘タイプ

	public UISprite EvolutionFrameBg;		// 覚醒の縁色

	public UISprite LimitFrameBg;			// リミットブレイクの縁色

	/// <summary>
	/// Overwritten from model.battleType on every Init that has a Status object; only the values 1
	/// to 4 change BattleTypeSprite, and any other value keeps its current sprite.
	/// </summary>
	[Range(1, 6)]
	public int BattleType = 1;	// 戦闘タイプ

	public int RarityNum = 1;				// レアリティ

	public int defUnitRarity = 1;				// レアリティ

	public int LimitBreakLevelNum = 1;		// リミットブレイク回数

	private int starImgSizeW = 10;
	private int starImgSizeH = 32;

	/// <summary>
	/// These four names are read only by the switch in Init: case 1 uses the near field, 2 the far
	/// field, 3 the magic field and 4 the recovery field.
	/// </summary>
	private string battleTypeMagicSpriteName = "icon_battle_far";

	private string battleTypeFarSpriteName = "icon_battle_mid";

	private string battleTypeNearSpriteName = "icon_battle_near";

	private string battleTypeRecoverySpriteName = "icon_battle_recovery";

	private string EvolutionFrameDefaultName = "frame_silver_rousal";

	private string EvolutionFrameNopartyName = "frame_partner_rousal";

	private string EvolutionFrameLeaderName = "frame_leader_rousal";

	private string LimitFrameDefaultName = "frame_silver_limit_break";

	private string LimitFrameNopartyName = "frame_partner_limit_break";

	private string LimitFrameLeaderName = "frame_leader_limit_break";

	// パーティ情報
	public PartyUnitModel model;

	/// <summary>
	/// 初期化済み判定用フラグ
	/// </summary>
	public bool _init = false;

	/// <summary>
	/// Only matters for a partner unit; false shows the NoPartner prompt and hides the status,
	/// stars, role, art, attribute and icons.
	/// </summary>
	public bool ShowPartner = true;

	public GameObject NoPartner;

	public GameObject ChangeUnit;

	/// <summary>
	/// Selects the layer the instantiated character art is moved to: Config.LAYER_UNIT when true,
	/// Config.LAYER_FRONT3D when false.
	/// </summary>
	public bool isEditPage = false;

	/// <summary>
	/// Checked at the start of OnSelfClicked; when false, a click does nothing.
	/// </summary>
	public bool isEnable = true;

	//all the attribute sprite
	private string[] attribute_name = new string[] { "icon_fire", "icon_water", "icon_wind", "icon_light",
	"icon_dark", "icon_hi_fire", "icon_hi_water", "icon_hi_wind", "icon_hi_light", "icon_hi_dark" };


	/*----------------------------------------------------------
		Update関数		: 更新

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Update()
	{
		// Runs every frame but does work only once, because Init sets `_init` to true before doing
		// anything else.
		if (!_init)
		{
			Init();
		}
	}

	/// <summary>
	/// Looks up the child by name and does nothing when it is missing; the child must also carry a
	/// UIButton, or GetComponent returns null.
	/// </summary>
	public void DisableLeaderButton()
	{
		var child = transform.FindChild("Button_Leader_Change");
		var button = child != null ? child.gameObject : null;

		if (button != null)
		{
			button.GetComponent<UIButton>().isEnabled = false;
			// Disabling alone does not recolour the button, so UpdateColor is called to make the
			// greyed state visible right away.
			button.GetComponent<UIButton>().UpdateColor(false, true);
		}
	}

	public void EnableLeaderButton()
	{
		var child = transform.FindChild("Button_Leader_Change");
		var button = child != null ? child.gameObject : null;

		if (button != null)
		{
			button.GetComponent<UIButton>().isEnabled = true;
			button.GetComponent<UIButton>().UpdateColor(true, true);
		}
	}

    /*----------------------------------------------------------
		Init関数		: 初期化

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	public void Init()
	{
		// The flag is set before the null check, so a null model also counts as initialised and
		// Update will not retry until `_init` is cleared.
		_init = true;
		if (model != null)
		{
			if (Status != null)
			{
				// The status child gets the same model and is initialised before this frame reads
				// battle type and rarity.
				Status.GetComponent<UnitStatusBaseController>().model = model;
				Status.GetComponent<UnitStatusBaseController>().Init();

				// 自分の詳細ページへ遷移するボタン再設定
				if (model.unitDataId > 0 && model.unitMstId > 0 && !TutorialManager.IsFirstPartySelect())
				{
					// The click handler is registered only for a real unit owned by the player,
					// and never during the first party selection of the tutorial.
					StartCoroutine(ButtonRegistration());
				}

				// 戦闘タイプ
				this.BattleType = model.battleType;

				// For example, battleType 4 shows the recovery icon.
				switch (this.BattleType)
				{
					case 1:
						this.BattleTypeSprite.spriteName = this.battleTypeNearSpriteName;
						break;
					case 2:
						this.BattleTypeSprite.spriteName = this.battleTypeFarSpriteName;
						break;
					case 3:
						this.BattleTypeSprite.spriteName = this.battleTypeMagicSpriteName;
						break;
					case 4:
						this.BattleTypeSprite.spriteName = this.battleTypeRecoverySpriteName;
						break;
				}

				// レアリティ設定
				this.evolutionLevel = model.evolutionLevel;
				this.RarityNum = model.rarity;

				// Rarity is appended to a fixed prefix: rarity 5 with evolutionLevel 0 gives
				// "card_star_s_05", and with evolutionLevel 1 gives "card_star_g_05".
				if (this.evolutionLevel > 0)
				{
					this.StarSprite.spriteName = "card_star_g_0" + this.RarityNum;
				}
				else
				{
					this.StarSprite.spriteName = "card_star_s_0" + this.RarityNum;
				}
				this.StarSprite.gameObject.SetActive(true);
				this.StarSprite.MakePixelPerfect();
				// MakePixelPerfect resets the sprite to its native size, so the 0.8 scale must be
				// applied after it.
				this.StarSprite.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

				// 戦闘タイプはデフォルトで常にONにする。
				this.BattleTypeSprite.gameObject.SetActive(true);
			}
			else
			{
				// Without a Status object, stars and battle type stay hidden, since rarity and
				// type are never read in that case.
				this.StarSprite.gameObject.SetActive(false);
				this.BattleTypeSprite.gameObject.SetActive(false);
			}

			// The partner check comes before the leader check, so a unit flagged as both is styled
			// as a partner.
			if (model.isPartnerUnit == 1)
			{
				// フレンド背景に切り替え
				BGSprite.spriteName = FriendBG;

				// フレンド背景表示
				PartnerBg.gameObject.SetActive(true);

				// フレンドアイコンを表示
				PartnerIcon.SetActive(true);

				EvolutionFrameBg.spriteName = EvolutionFrameNopartyName;
				LimitFrameBg.spriteName = LimitFrameNopartyName;

				//交換ボタン消去
				if (ChangeUnit != null)
				{
					ChangeUnit.SetActive(false);
				}

				// フレンドユニットは戦闘タイプを再表示
				BattleTypeSprite.gameObject.SetActive(true);

				// The prompt and status visibility only change when a NoPartner object is
				// assigned.
				if (NoPartner != null)
				{
					if (ShowPartner)
					{
						//「フレンドをタップして」の　テキスト　消去
						NoPartner.SetActive(false);

						//キャラクターアイコン出す
						if (Status != null)
						{
							Status.SetActive(true);
						}
					}
					else
					{
						//「フレンドをタップして」の　テキスト　出す
						NoPartner.SetActive(true);

						//キャラクターアイコン消す
						if (Status != null)
						{
							Status.SetActive(false);
						}

						// These hide the rarity and battle-type sprites that the Status branch
						// above turned on.
						StarSprite.gameObject.SetActive(false);      //レアリティ
						BattleTypeSprite.gameObject.SetActive(false);//役割表示
					}
				}


			}
			else if (model.isLeaderUnit == 1)
			{
				// リーダー背景に切り替え
				BGSprite.spriteName = LeaderBG;

				// リーダーアイコンを表示
				LeaderIcon.SetActive(true);

				// 通常背景削除
				if (NormalBg.spriteName == "unit_bg_silver")
					NormalBg.gameObject.SetActive(false);

				// リーダー背景表示
				LeaderBg.gameObject.SetActive(true);

				// 座布団の枠もリーダー用に変更
				EvolutionFrameBg.spriteName = EvolutionFrameLeaderName;
				// The leader branch sets both frame sprites to their leader names, matching the
				// leader background.
				LimitFrameBg.spriteName = LimitFrameLeaderName;

				// 交換ボタン再度表示
				if (ChangeUnit != null)
				{
					ChangeUnit.SetActive(true);
				}

				//「フレンドをタップして」の　テキスト　消去
				if (NoPartner != null)
				{
					NoPartner.SetActive(false);
				}
			}
			else
			{
				// 通常背景に切り替え
				BGSprite.spriteName = NormalBG;

				// リーダーアイコンを非表示
				LeaderIcon.SetActive(false);
				// The normal branch hides both the leader and the partner decorations, so a frame
				// reused for a different unit loses its previous styling.
				LeaderBg.gameObject.SetActive(false);
				PartnerBg.gameObject.SetActive(false);
				PartnerIcon.SetActive(false);

				// 通常背景表示
				NormalBg.gameObject.SetActive(true);

				EvolutionFrameBg.spriteName = EvolutionFrameDefaultName;
				LimitFrameBg.spriteName = LimitFrameDefaultName;

				//交換ボタン再度表示
				if (ChangeUnit != null)
				{
					ChangeUnit.SetActive(true);
				}

				//「フレンドをタップして」の　テキスト　消去
				if (NoPartner != null)
				{
					NoPartner.SetActive(false);
				}
			}

			// キャラクター設定
			if (model.unitMstId != 0)
			{
				// Art and icons are drawn for any non-partner unit, and for a partner only when
				// ShowPartner is true.
				if (model.isPartnerUnit != 1 || ShowPartner)
				{
					//attribute sprite change
					if (model.attribute > 0)
					{
						AttributeSprite.enabled = true;
						AttributeSprite.gameObject.SetActive(true);

						// Attribute is 1-based: attribute 1 gives "icon_fire", and 6 gives
						// "icon_hi_fire", which also turns on ShineAnime through the check below.
						AttributeSprite.spriteName = attribute_name[model.attribute - 1];

						if (AttributeSprite.spriteName == "icon_hi_fire" || AttributeSprite.spriteName == "icon_hi_water" || AttributeSprite.spriteName == "icon_hi_wind" ||
							AttributeSprite.spriteName == "icon_hi_light" || AttributeSprite.spriteName == "icon_hi_dark")
						{
							ShineAnime.gameObject.SetActive(true);
						}
						else
						{
							ShineAnime.gameObject.SetActive(false);
						}
					}

					//ないなら隠す
					else
					{
						AttributeSprite.enabled = false;
						AttributeSprite.gameObject.SetActive(false);
					}


					// 表示されている画像を消す
					if (UnitRoot.transform.childCount > 0)
					{
						// 子要素を削除
						foreach (Transform n in UnitRoot.transform)
						{
							// Destroy takes effect only at the end of the frame, so DetachChildren
							// follows to empty UnitRoot immediately and keep the old art from
							// sitting beside the new instance.
							GameObject.Destroy(n.gameObject);
						}

						// 他のインスタンスに接続しないようにデタッチ処理
						UnitRoot.transform.DetachChildren();
					}

					// 絵を変更
					GameObject unit = Instantiate(AssetbundleListModel.GetAssetbundleModel("lightcharacter", model.assetName).Assetbundle.mainAsset) as GameObject;
					// The art is built from the main asset of the "lightcharacter" asset bundle
					// named by model.assetName, then parented and reset under UnitRoot.
					unit.transform.parent = UnitRoot.transform;
					GameObjectUtility.Reset(unit);
					// The layer is applied recursively so every child of the art renders on the
					// same camera layer.
					if (!isEditPage)
					{
						LayerManager.ChangeLayerRecursively(unit.transform, Config.LAYER_FRONT3D);
					}
					else
					{
						LayerManager.ChangeLayerRecursively(unit.transform, Config.LAYER_UNIT);
					}

					//リミットブレイク＆覚醒のシンボル
					for (int i = 0; i < this.LimitIconSprite.Length; i++)
					{
						//目標値を上回ったら非表示
						this.LimitIconSprite[i].gameObject.SetActive(i < this.model.limitBreakLevel);
					}

					// Icon i is shown when i is below the level. A limitBreakLevel of 2 shows
					// LimitIconSprite[0] and [1], and evolutionLevel works the same way for
					// MaterialIconSprite.
					for (int i = 0; i < this.MaterialIconSprite.Length; i++)
					{
						//目標値を上回ったら非表示
						this.MaterialIconSprite[i].gameObject.SetActive(i < this.model.evolutionLevel);
					}
				}
				//フレンドでShowPartner=falseのとき
				else
				{
					// 表示されている画像を消す
					if (UnitRoot.transform.childCount > 0)
					{
						// 子要素を削除
						foreach (Transform n in UnitRoot.transform)
						{
							GameObject.Destroy(n.gameObject);
						}

						// 他のインスタンスに接続しないようにデタッチ処理
						UnitRoot.transform.DetachChildren();
					}

					// A hidden partner keeps no art, attribute, role or icons visible, even though
					// the slot holds a unit.
					AttributeSprite.enabled = false;
					AttributeSprite.gameObject.SetActive(false);
					BattleTypeSprite.gameObject.SetActive(false);//フレンドで、show partner=falseだったら、役割を消す
					//リミットブレイク＆覚醒のシンボル
					for (int i = 0; i < this.LimitIconSprite.Length; i++)
					{
						this.LimitIconSprite[i].gameObject.SetActive(false);
					}

					for (int i = 0; i < this.MaterialIconSprite.Length; i++)
					{
						this.MaterialIconSprite[i].gameObject.SetActive(false);
					}
				}
			}
			else
			{
				// 表示されている画像を消す
				if (UnitRoot.transform.childCount > 0)
				{
					// 子要素を削除
					foreach (Transform n in UnitRoot.transform)
					{
						GameObject.Destroy(n.gameObject);
					}

					// 他のインスタンスに接続しないようにデタッチ処理
					UnitRoot.transform.DetachChildren();
				}

				// An empty slot (unitMstId 0) clears everything in the same way as the
				// hidden-partner branch.
				AttributeSprite.enabled = false;
				AttributeSprite.gameObject.SetActive(false);
				BattleTypeSprite.gameObject.SetActive(false);//誰もいない所にいるときは role 消す

				//リミットブレイク＆覚醒のシンボル
				for (int i = 0; i < this.LimitIconSprite.Length; i++)
				{
					this.LimitIconSprite[i].gameObject.SetActive(false);
				}

				for (int i = 0; i < this.MaterialIconSprite.Length; i++)
				{
					this.MaterialIconSprite[i].gameObject.SetActive(false);
				}
			}
		}
	}


    /*----------------------------------------------------------
		メニューボタン
	-----------------------------------------------------------*/
    private IEnumerator ButtonRegistration()
    {
        // Registration waits one second after Init before the frame becomes clickable.
        yield return new WaitForSeconds(1.0f);

		// The handler is registered with this frame's own gameObject, and OnSelfClicked reads the
		// PartySelectBaseController from the sender.
		RegistUIButton(gameObject, "OnSelfClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        if (gameObject.GetComponent<BoxCollider>() != null)
        {
            gameObject.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /*----------------------------------------------------------
		ボタン押下時処理
	-----------------------------------------------------------*/
    public void OnSelfClicked(GameObject sender)
    {
		// Works only when a PartyEditPageController object exists in the scene, because it is
		// looked up by name several times.
		if (isEnable)	// PartySelect
		{
			// The party page's OnUpdateParty runs before the detail page is opened.
			GameObject.Find("PartyEditPageController").GetComponent<PartyEditPageController>().OnUpdateParty();

			var userCharacterModel = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
			if (userCharacterModel != null)
			{
				var partyItem = sender.GetComponent<PartySelectBaseController>();
				if (partyItem != null)
				{
					// A missing model falls back to id 0, which the unit list lookup is then asked
					// for.
					var unitDataId = partyItem.model ? partyItem.model.unitDataId : 0;
					UnitSimpleModel unitModel = userCharacterModel.GetUnitByUnitDataId(unitDataId);
					if (unitModel != null)
					{
						// The collider is switched off to block further clicks while the page
						// switch is under way.
						gameObject.GetComponent<BoxCollider>().enabled = false;

						UnitSelectedModel selectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
						selectedModel.unitModel = unitModel;
						Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(selectedModel);

						UnitDetailPretask unitDetailPretask = new UnitDetailPretask();
						//背景を読み込まない
						unitDetailPretask.SetUnloadAssetBundleAll(false);

						PageHistoryRuntimeModel pageHistoryRuntimeModel = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
						pageHistoryRuntimeModel.fromPage = "party_edit_page";
						Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(pageHistoryRuntimeModel);

						// The selector index is clamped to 0..4 and stored 1-based: index 2 saves
						// 3, and an index of 7 saves 5.
						var index = Mathf.Clamp(GameObject.Find("PartyEditPageController").GetComponent<PartyEditPageController>().Panel.GetComponent<SelectorPanel>().Index, 0, 4);
						PlayerPrefs.SetInt("LastSelectedParty", index + 1);
						PlayerPrefs.Save();
						// The party page camera is turned off before the switch.
						GameObject.Find("PartyEditPageController").GetComponent<PartyEditPageController>().MainCamera.gameObject.SetActive(false);

						// The loading switch uses the pretask prepared above, which was told not
						// to unload all asset bundles.
						Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, unitDetailPretask, null);
					}
				}
			}
		}
    }

	//バージョンの「状態」と他のバージョンで戦闘用表示を使い分けるために使う。
	public void PropertyIcon(bool batleIcon){
		// Lets callers show or hide the battle-type icon directly, whatever Init chose.
		if (batleIcon) {
			BattleTypeSprite.gameObject.SetActive(true);

		} else {
			BattleTypeSprite.gameObject.SetActive(false);

		}
	}

}
