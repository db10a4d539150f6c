/*
 * Drives one unit card icon in an NGUI screen. The public fields hold two things: the sprite and
 * label references wired in the inspector, and the plain values the card shows. Init turns those
 * values into sprite names, visibility flags and label text. Callers fill the values directly or
 * through one of the model properties, each of which copies its own data shape into the same
 * fields and, in most cases, loads the icon texture. Drawing is lazy: Update calls Init while
 * _init is false, Init sets it true, and OnDisable clears it so the card redraws when it is
 * enabled again.
 */
using UnityEngine;
using System;
using gang_of_four.Iterator;
using UniLinq;

public class UnitBaseController : UIControllerBase
{
    // ユニットの型
    public enum BattleType : int
    {
        /// <summary>
        /// Values start at 1 so that the integer battleType read from the models casts straight
        /// onto these members; Init picks the type icon from them and switches the attack label
        /// wording for Recovery.
        /// </summary>
        Near = 1,	// 近接
        Far,		// 遠距離
        Magic,		// 魔道
        Recovery,	// 回復
    }

    /// <summary>
    /// Members run from one = 1 to six = 6 in step with the integer rarity the models carry. Init
    /// itself switches on the int RareDegree, not on this enum.
    /// </summary>
    public enum Rarity : int
    {
        one = 1,
        two,	//Bronze
        three,	//Silver
        four,	//Gold
        five,	//Dragon
        six,	//特殊	
    }
    // 表示する属性の一覧
    public static ShowPropertyType[] DisplayProperties =
    {
        ShowPropertyType.Lv,
        ShowPropertyType.Cost,
        ShowPropertyType.Hp,
        ShowPropertyType.Atk,
        ShowPropertyType.Def,
        ShowPropertyType.JobName,
        ShowPropertyType.TeamName,
        ShowPropertyType.Limitbreak,
        ShowPropertyType.Name,
    };

    /// <summary>
    /// Chooses what Init writes into LabelProperty. Lv is 0, Cost is 1 and the rest follow in
    /// order. DisplayProperties above lists nine of these thirteen members and leaves out UnionLv,
    /// SpecialLv, EsotericLv and ExtendPt.
    /// </summary>
    public enum ShowPropertyType : int
    {
        Lv = 0,
        Cost = 1,
        Hp,
        Atk,
        Def,
        JobName,
        TeamName,   //Chức vụ
        Limitbreak,
        Name,
        UnionLv,
        SpecialLv,
        EsotericLv,
        ExtendPt,
    }

    // ユニットの属性
    public enum UnitAttribute : int
    {
        /// <summary>
        /// Values 1 to 5 are the basic attributes and 6 to 10 the higher ones. Init turns
        /// ShineAnime on only for 6 to 10, and the models' integer attribute is cast straight onto
        /// these values.
        /// </summary>
        Fire = 1,
        Water = 2,
        Wind = 3,   
        Light = 4,
        Dark = 5,
        Flame = 6,
        Zero = 7,
        Storm = 8,
        Sky = 9,
        Hell = 10,
    }
    /*
     *
     * El objeto UIComponent
     * 
     */
    // 背景
    public UISprite FrameSprite;
    /// <summary>
    /// Optional. Init sets its sprite only when both it and the matching card background name are
    /// non-null.
    /// </summary>
    public UISprite CardBgSprite;

    // 進化段階
    public GameObject PhaseSprite;
    /// <summary>
    /// PhaseSprite to PhaseSprite4 form a ladder: an evolution level of n activates the first n of
    /// them. Any of them may be left null because OnChangeCardAnimation skips null objects.
    /// </summary>
    public GameObject PhaseSprite2;
    public GameObject PhaseSprite3;
    public GameObject PhaseSprite4;

    // 星sprite
    public UISprite StarSprite;

    // キラキラするアニメであるSprite
    public GameObject ShineAnime;

    // 属性Sprite
    public UISprite AttrSprite;

    // 型sprite
    public UISprite BattleTypeSprite;

    // 隊列Sprite
    public UISprite PartySprite;

    // リーダーSprite
    public UISprite LeaderSprite;

    // new画像
    public UISprite NewSprite;

    // 売却済み画像
    public UISprite SoldSprite;

    // 限界突破画像
    public UISprite LimitBreakSprite;
    /// <summary>
    /// One entry per limit break step. setLimitBreakEnabled lights the first child sprite of entry
    /// i when i is below LimitBreakLevel.
    /// </summary>
    public UISprite[] LimitBreakSprites;
    /// <summary>
    /// Its sprite name comes from the RareDegree switch in Init, not from the limit break level.
    /// </summary>
    public UISprite LimitBreakBgSprite;

    // プレゼント画
    public UISprite PresentSprite;

    // Unit 画像
    public UITexture UnitTexture;


    // 売却フレーム画像
    public UISprite SaleFrameSprite;
    // 売却吹き出し画像
    public UISprite SaleBubbleSprite;

    // 売却枠番号Label
    public UILabel LabelSaleIndex;

    // メダル画像大
    public UISprite MedalSprite;

    // メダルテキスト
    public UILabel LabelMedalNum;

    // ゴールド画像大
    public UISprite GoldSprite;

    // ゴールドテキスト
    public UILabel LabelGoldNum;

    // 使用不可のオブジェクト
    public GameObject DisableSprite;

    // 使用不可のメッセージ
    public UILabel DisableLabel;
	/********************************************
	 * ユニット強化選択画面に、使用不可のユニットとして表示させる用
	 * **********************/
    //強化できません。表示用グレーアウト
    public GameObject grayOutSprite;
    //強化できない理由表示
    public UILabel grayOutReason;

    //Dấu tích ngôi sao (Nếu có thì hiển thị)
    public GameObject LimitbreakableSprite;

    
	/*****************************************************
     *
     * getter And Setter
     * 
     *************/
    public BattleType type;

    // ユニットの属性
    public UnitAttribute attr;

    // レア度
    [Range(1, 5)]
    public int RareDegree = 1;
    // 星の数
    [Range(1, 6)]
    public int StarCount = 1;

    // レア度
    public Rarity rarity;

    // Lv等の表示種類
    public ShowPropertyType showType;
    // ユニットの作成日時
    public string createDate;
    // ユニットの更新日時
    public string updateDate;

    // 情報ラベル
    public UILabel LabelProperty;

    // 情報ラベル
    public UILabel LabelLevel;

    // リーダーか
    public bool isLeader;

    // 隊列にいるのか
    public bool isParty;
    /// <summary>
    /// When true, Init appends LvSuffixName to the frame sprite and writes Level into LabelLevel.
    /// Every model setter sets it false.
    /// </summary>
    public bool hasLevel = true;
    /// <summary>
    /// When false, Init hides both the party icon and the leader icon, whatever isParty and
    /// isLeader say.
    /// </summary>
    public bool showParty = true;
    public bool attachEvent = true;

    // 売却中（売却中の場合falseの場合は非表示）
    public bool isInSale;
    // 売却済
    public bool isSold;

    // new
    public bool isNew;

    // 限界突破
    public bool isLimitBreak;

    // プレゼント
    public bool isInPresent;

    // 強化用
    public bool isInMaterial;

    // キャラ名
    public string Name;
    // キャラ名
    public string ShortName;
    // JOB名
    public string JobName;
    // 役職名（村人とかJOBではなく、チームの役職）
    public string TeamName;

    // Chi phí
    public int Cost;
    // レベル
    public int Level;
    // 防御力
    public int Def;
    // 武力（攻撃力）
    public int Atk;
    // HP
    public int Hp;
    // 限界突破レベル
    public int LimitBreakLevel;

    // SaleMedal
    public int SaleMedal;
    // Sale Gold
    public int SaleGold;
    // Sale Point
    public int SalePoint;
    // Idx
    public int SaleIdx;
    // Idx
    public int MaterialIdx;

    /// <summary>
    /// Shown by the ExtendPt display type. extendAttackLv, extendDefenseLv and extendHpLv are
    /// summed for the UnionLv display type.
    /// </summary>
    public int extendPoint;
    // 強化レベル
    public int extendAttackLv;
    public int extendDefenseLv;
    public int extendHpLv;
    /// <summary>
    /// Shown only when showType is SpecialLv.
    /// </summary>
    public int unitSuperSkillLevel;
    //奥義スキルLV 
    public int unitEsotericSkillLevel;
    // 進化レベル
    public int evolutionLevel;

    //進化形態
    public string Phase1FrameSpriteName;
    /// <summary>
    /// Init picks one frame name by RareDegree: 1 to 4 use Phase1 to Phase4, and 5 and 6 both use
    /// Phase5FrameSpriteName.
    /// </summary>
    public string Phase2FrameSpriteName;
    public string Phase3FrameSpriteName;
    public string Phase4FrameSpriteName;
    public string Phase5FrameSpriteName;

    /// <summary>
    /// Card background names follow the same RareDegree mapping as the frame names, and a null name
    /// leaves CardBgSprite untouched.
    /// </summary>
    public string Phase1CardBgSpriteName;
    public string Phase2CardBgSpriteName;
    public string Phase3CardBgSpriteName;
    public string Phase4CardBgSpriteName;
    public string Phase5CardBgSpriteName;

    public string Phase1IconSpriteName;
    public string Phase2IconSpriteName;
    public string Phase3IconSpriteName;
    public string Phase4IconSpriteName;
    public string Phase5IconSpriteName;

    /// <summary>
    /// Appended to the already chosen frame name. Each Init first resets the frame name in the
    /// RareDegree switch, which keeps the suffix from stacking over repeated calls.
    /// </summary>
    public string LvSuffixName = "_lv";

	// 属性アイコンの名前
	private string AttrFireSpriteName = "fire";
	/// <summary>
	/// Each name maps one UnitAttribute value to an atlas sprite in the attribute switch of Init.
	/// </summary>
	private string AttrWaterSpriteName = "water";
	private string AttrWindSpriteName = "wind";
	private string AttrLightSpriteName = "light";
	private string AttrDarkSpriteName = "dark";
	private string AttrFlameSpriteName = "hi_fire";
	private string AttrZeroSpriteName = "hi_water";
	private string AttrStormSpriteName = "hi_wind";
	private string AttrSkySpriteName = "hi_light";
	private string AttrHellSpriteName = "hi_dark";

	// ユニットの型アイコンの名前
	public string BattleTypeMagicSpriteName;
	/// <summary>
	/// Set in the inspector. The Type switch in Init copies one of them into BattleTypeSprite.
	/// </summary>
	public string BattleTypeFarSpriteName;
	public string BattleTypeNearSpriteName;
	public string BattleTypeRecoverySpriteName;

	// 限界突破の背景の名前
	private string LimitBreakBgSprite1 = "icon_ｌimit_break_frame01";
	/// <summary>
	/// RareDegree 1 and 2 share the first background. Degrees 3, 4 and 5 to 6 each take one of the
	/// remaining three.
	/// </summary>
	private string LimitBreakBgSprite2 = "icon_ｌimit_break_frame03";
	private string LimitBreakBgSprite3 = "icon_ｌimit_break_frame04";
	private string LimitBreakBgSprite4 = "icon_ｌimit_break_frame05";

    /**
    * Model
    */
    // ユニットモデル
    private bool _init = false;
    /// <summary>
    /// Backing store shared by UnitModel and UnitModelNotDrawTexture, so both getters return
    /// whichever model was set last.
    /// </summary>
    private UnitSimpleModel _unitModel;
    private PresentReceiveModel _presentReceiveModel;
    private UnitMstModel _unitMstModel;
    private PartyUnitModel _partyModel;
    private UnitDetailModel _collectionModel;


    /// <summary>
    /// Reflects over every public instance field and logs an error for each one whose value is null
    /// at wake time, so references missing in the inspector show up early. Value-type fields such
    /// as ints, bools and enums are never null and are never reported.
    /// </summary>
    private void Awake()
    {
        System.Type type = this.GetType();
        System.Reflection.FieldInfo[] infos = type.GetFields(
            System.Reflection.BindingFlags.Instance
            |
            System.Reflection.BindingFlags.Public
        );

        foreach (var info in infos)
        {
            if (info.GetValue(this) == null)
            {
                Debug.LogError("Some properties on the inspector is missing! Field name=" + info.Name);
            }
        }
    }

    /// <summary>
    /// Lazy draw: the first frame after enabling, or after OnDisable cleared the flag, runs Init
    /// once. Values set while _init is already true appear only after Init is called again.
    /// </summary>
    void Update()
    {
        if (!_init)
        {
            this.Init();
        }
    }

    /// <summary>
    /// Clearing the flag makes the card redraw on the next Update after it is re-enabled.
    /// </summary>
    void OnDisable()
    {
        _init = false;
    }
    #region init 関連

    // 表示を初期化
    public void Init()
    {
        #region RareDegree
        // レア度
        switch (RareDegree)
        {
            // Each case resets FrameSprite to a fresh name before the level suffix step. A
            // RareDegree outside 1 to 6 matches no case and leaves the frame and limit break
            // background as they were.
            case 1:
                {
                    FrameSprite.spriteName = Phase1FrameSpriteName;
                    LimitBreakBgSprite.spriteName = LimitBreakBgSprite1;

                    if (Phase1CardBgSpriteName != null && CardBgSprite != null)
                    {
                        CardBgSprite.spriteName = Phase1CardBgSpriteName;
                    }

                    break;
                }
            case 2:
                {
                    FrameSprite.spriteName = Phase2FrameSpriteName;
                    LimitBreakBgSprite.spriteName = LimitBreakBgSprite1;

                    if (Phase2CardBgSpriteName != null && CardBgSprite != null)
                    {
                        CardBgSprite.spriteName = Phase2CardBgSpriteName;
                    }

                    break;
                }
            case 3:
                {
                    FrameSprite.spriteName = Phase3FrameSpriteName;
                    LimitBreakBgSprite.spriteName = LimitBreakBgSprite2;

                    if (Phase3CardBgSpriteName != null && CardBgSprite != null)
                    {
                        CardBgSprite.spriteName = Phase3CardBgSpriteName;
                    }

                    break;
                }
            case 4:
                {
                    FrameSprite.spriteName = Phase4FrameSpriteName;
                    LimitBreakBgSprite.spriteName = LimitBreakBgSprite3;

                    if (Phase4CardBgSpriteName != null && CardBgSprite != null)
                    {
                        CardBgSprite.spriteName = Phase4CardBgSpriteName;
                    }
                    break;
                }
            // Degrees 5 and 6 share the top frame, the top limit break background and the top card
            // background. The Range attribute on RareDegree limits only the inspector slider, so 6
            // can still come from a model's rarity.
            case 5:
            case 6:
                {
                    FrameSprite.spriteName = Phase5FrameSpriteName;
                    LimitBreakBgSprite.spriteName = LimitBreakBgSprite4;

                    if (Phase5CardBgSpriteName != null && CardBgSprite != null)
                    {
                        CardBgSprite.spriteName = Phase5CardBgSpriteName;
                    }
                    break;
                }

        }
        #endregion

        #region Show Level
        // Must run after the RareDegree switch because it appends to the frame name chosen there.
        // For example, if Phase3FrameSpriteName is "f3", the result is "f3_lv".
        if (hasLevel)
        {
            FrameSprite.spriteName += LvSuffixName;
            LabelLevel.text = Level.ToString();
        }
        else
        {
            LabelLevel.text = string.Empty;
        }
        #endregion
        #region Attr
            // Re-enabled on every Init so that a card once hidden by an unknown attribute
            // reappears when it gets a valid one.
            AttrSprite.enabled = true;
            switch (attr)
            {
                // Basic attributes switch the sparkle animation off. The null check lets cards
                // without a ShineAnime object skip it.
                case UnitAttribute.Fire://Lửa
                    {
                        AttrSprite.spriteName = AttrFireSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(false);
                        break;
                    }
                
                case UnitAttribute.Water://Nước
                    {
                        AttrSprite.spriteName = AttrWaterSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(false);
                        break;
                    }
                
                case UnitAttribute.Wind://Gió
                    {
                        AttrSprite.spriteName = AttrWindSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(false);
                        break;
                    }

                case UnitAttribute.Light://Ánh sáng
                    {
                        AttrSprite.spriteName = AttrLightSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(false);
                        break;
                    }
                
                case UnitAttribute.Dark://Tối
                    {
                        AttrSprite.spriteName = AttrDarkSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(false);
                        break;
                    }

                // The higher attributes use the same look with the sparkle animation switched on.
                case UnitAttribute.Flame://Lửa
                    {
                        AttrSprite.spriteName = AttrFlameSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(true);
                        break;
                    }
                case UnitAttribute.Zero://Nước
                    {
                        AttrSprite.spriteName = AttrZeroSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(true);
                        break;
                    }
                case UnitAttribute.Storm://Gió
                    {
                        AttrSprite.spriteName = AttrStormSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(true);
                        break;
                    }
                case UnitAttribute.Sky://Ánh sáng
                    {
                        AttrSprite.spriteName = AttrSkySpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(true);
                        break;
                    }
                case UnitAttribute.Hell://Tối
                    {
                        AttrSprite.spriteName = AttrHellSpriteName;
                        if (ShineAnime != null)
                            ShineAnime.SetActive(true);
                        break;
                    }
                // An attribute value outside 1 to 10 hides the attribute sprite. Any later Init
                // that reaches a valid attribute shows it again.
                default:
                    {
                        AttrSprite.enabled = false;
                        break;
                    }
            }
        #endregion

        #region Type
        // type
        switch (type)
        {
            // There is no default, so a battle type outside 1 to 4 leaves the type sprite with
            // whatever name it had before.
            case BattleType.Magic:
                BattleTypeSprite.spriteName = BattleTypeMagicSpriteName;
                break;
            case BattleType.Far:
                BattleTypeSprite.spriteName = BattleTypeFarSpriteName;
                break;
            case BattleType.Near:
                BattleTypeSprite.spriteName = BattleTypeNearSpriteName;
                break;
            case BattleType.Recovery:
                BattleTypeSprite.spriteName = BattleTypeRecoverySpriteName;
                break;
                               
        }
        #endregion
        // 星のレア度分表示
        #region Start
        if (this.evolutionLevel > 0)
        {
            // An evolved unit uses the gold star set and an unevolved one the silver set.
            // StarCount is appended as one digit, so StarCount 3 with evolutionLevel 2 gives
            // "card_star_g_03".
            StarSprite.spriteName = "card_star_g_0" + StarCount;
        }
        else
        {
            StarSprite.spriteName = "card_star_s_0" + StarCount;
        }

        // Copies the atlas width of the chosen star sprite so that one to six stars are drawn at
        // their natural width instead of a stretched fixed size.
        UISpriteData atlasSprite = StarSprite.GetAtlasSprite();
        StarSprite.width = atlasSprite.width;
        #endregion

        #region Phase
        // An evolution level of 0 to 4 activates that many phase objects from the first. For
        // example, level 2 turns on PhaseSprite and PhaseSprite2 and turns off the other two. Any
        // other level leaves all four as they were.
        switch(evolutionLevel){
            case 0:
            {
                OnChangeCardAnimation(PhaseSprite, false);
                OnChangeCardAnimation(PhaseSprite2, false);
                OnChangeCardAnimation(PhaseSprite3, false);
                OnChangeCardAnimation(PhaseSprite4, false);
                break;
            }
            case 1:
            {
                OnChangeCardAnimation(PhaseSprite, true);
                OnChangeCardAnimation(PhaseSprite2, false);
                OnChangeCardAnimation(PhaseSprite3, false);
                OnChangeCardAnimation(PhaseSprite4, false);
                break;
            }
            case 2:
            {
                OnChangeCardAnimation(PhaseSprite, true);
                OnChangeCardAnimation(PhaseSprite2, true);
                OnChangeCardAnimation(PhaseSprite3, false);
                OnChangeCardAnimation(PhaseSprite4, false);
                break;
            }
            case 3:
            {
                OnChangeCardAnimation(PhaseSprite, true);
                OnChangeCardAnimation(PhaseSprite2, true);
                OnChangeCardAnimation(PhaseSprite3, true);
                OnChangeCardAnimation(PhaseSprite4, false);
                break;
            }
            case 4:
            {
                OnChangeCardAnimation(PhaseSprite, true);
                OnChangeCardAnimation(PhaseSprite2, true);
                OnChangeCardAnimation(PhaseSprite3, true);
                OnChangeCardAnimation(PhaseSprite4, true);
                break;
            }
        }
        #endregion
        // 限界突破表示
        setLimitBreakEnabled(LimitBreakLevel);
        #region Hanlde Properties

        // Only one value is shown in LabelProperty, chosen by showType. Every model setter sets
        // showType to Name.
        switch (showType)
        {
            case ShowPropertyType.Lv:
            {
                LabelProperty.text = "Lv " + Level;
                break;
            }
            case ShowPropertyType.Atk:
            {
                // Recovery units show their Atk value under the recovery label instead of the
                // attack label.
                if (type == BattleType.Recovery)
                     LabelProperty.text = "回復力 " + Atk;
                else
                    LabelProperty.text = "攻撃力 " + Atk;
                
                break;
            }
            case ShowPropertyType.Def:
            {
                LabelProperty.text = "防御力 " + Def;
                break;
            }
            case ShowPropertyType.Hp:
            {
                LabelProperty.text = "HP " + Hp;
                break;
            }
            case ShowPropertyType.Cost:
            {
                LabelProperty.text = "コスト " + Cost;
                break;
            }
            case ShowPropertyType.Name:
            {
                // ShortName wins when it is non-empty, and Name is the fallback.
                if (!string.IsNullOrEmpty(ShortName))
                    LabelProperty.text = ShortName;
                else
                    LabelProperty.text = Name;

                break;
            }
            case ShowPropertyType.Limitbreak:
            {
                LabelProperty.text = "限界突破 " + LimitBreakLevel;
                break;
            }
            case ShowPropertyType.JobName:
            {
                LabelProperty.text = JobName;
                break;
            }
            case ShowPropertyType.TeamName:
            {
                LabelProperty.text = TeamName;
                break;
            }
            case ShowPropertyType.UnionLv:
            {
                // The union level is the sum of the three extend levels, shown over the cap for
                // this star count. For example, HP 2, attack 3 and defense 1 give "統合Lv 6/"
                // followed by getLimitLevel(StarCount).
                int unionLv = this.extendHpLv + this.extendAttackLv + this.extendDefenseLv;
                LabelProperty.text = "統合Lv " + unionLv + "/" + UnitUnionMstModel.getLimitLevel(StarCount);
                break;
            }
            case ShowPropertyType.SpecialLv:
            {
                    LabelProperty.text = "必殺技熟練度Lv" + unitSuperSkillLevel;
                break;
            }
            case ShowPropertyType.EsotericLv:
            {
                    // 奥義特化Lv 
                    LabelProperty.text = "奥義熟練度Lv" +  unitEsotericSkillLevel;
                break;
            }
            case ShowPropertyType.ExtendPt:
            {
                LabelProperty.text = "経験値" +  extendPoint;
                break;
            }
        }
        #endregion
        #region Show Icons That In Relation To Party
        //  隊列にいるか
        if (isParty && !isLeader && showParty)
        {
            // The party icon is only for non-leader members, because the leader gets its own icon.
            // isParty true with isLeader true shows the leader icon alone.
            PartySprite.enabled = true;
        }
        else
        {
            PartySprite.enabled = false;
        }

        // リーダーか
        if (isLeader && showParty)
        {
            // A leader shows this icon even when isParty is false, provided showParty is true.
            LeaderSprite.enabled = true;
        }
        else
        {
            LeaderSprite.enabled = false;
        }
        #endregion


        // 新規
        if (isNew)
        {
            NewSprite.enabled = true;
        }
        else
        {
            NewSprite.enabled = false;
        }
        // 売却済み
        if (isSold)
        {
            SoldSprite.enabled = true;
        }
        else
        {
            SoldSprite.enabled = false;
        }
        // 限界突破
        if (isLimitBreak)
        {
            LimitBreakSprite.enabled = true;
        }
        else
        {
            LimitBreakSprite.enabled = false;
        }

        // プレゼント中
        if (isInPresent)
        {
            PresentSprite.enabled = true;
        }
        else
        {
            PresentSprite.enabled = false;
        }
        #region Show SaleInfo
        // A unit on sale shows the sale frame, bubble, index, medal and gold. The bubble and index
        // label are optional and null-checked.
        if (isInSale)
        {
            SaleFrameSprite.enabled = true;

            if (SaleBubbleSprite != null)
                SaleBubbleSprite.enabled = true;

            if (LabelSaleIndex != null)
            {
                LabelSaleIndex.enabled = true;
                LabelSaleIndex.text = SaleIdx.ToString();
            }

            MedalSprite.enabled = true;
            LabelMedalNum.enabled = true;

            GoldSprite.enabled = true;
            LabelGoldNum.enabled = true;
        }
        else if (!isInMaterial)
        {
            // This branch runs only when the unit is in neither sale nor material mode. A
            // material-only unit keeps the sale frame, medal and gold visibility it already had.
            SaleFrameSprite.enabled = false;

            if (SaleBubbleSprite != null)
                SaleBubbleSprite.enabled = false;

            if (LabelSaleIndex != null)
                LabelSaleIndex.enabled = false;

            MedalSprite.enabled = false;
            LabelMedalNum.enabled = false;

            GoldSprite.enabled = false;
            LabelGoldNum.enabled = false;
        }
        #endregion

        // The amounts are written on every Init, even while the sale widgets are hidden.
        LabelMedalNum.text = SaleMedal.ToString();
        LabelGoldNum.text = SaleGold.ToString();
        // Material mode reuses the sale bubble and index label. When both isInSale and
        // isInMaterial are true, this runs last, so MaterialIdx replaces SaleIdx in the label.
        if (isInMaterial)
        {
            if (SaleBubbleSprite != null)
                SaleBubbleSprite.enabled = true;

            if (LabelSaleIndex != null)
            {
                LabelSaleIndex.enabled = true;
                LabelSaleIndex.text = MaterialIdx.ToString();
            }
        }
        else if (!isInSale)
        {

            // Reached only when both flags are false, hiding the bubble and index label once more.
            if (SaleBubbleSprite != null)
                SaleBubbleSprite.enabled = false;

            if (LabelSaleIndex != null)
                LabelSaleIndex.enabled = false;
        }
        // Set last so that Update stops calling Init until OnDisable clears it.
        _init = true;
    }

    /// <summary>
    /// Each entry's own first UISprite, or else its first child sprite, found even on inactive
    /// objects, is the one toggled, and entries with no sprite are skipped. A level of 3 lights
    /// indices 0 to 2; a level of 0 lights none; a level at or above the array length lights them
    /// all.
    /// </summary>
    private void setLimitBreakEnabled(int breakLebel)
    {
        for (int i = 0; i < LimitBreakSprites.Length; i++)
        {
            UISprite[] sprites = LimitBreakSprites[i].GetComponentsInChildren<UISprite>(true);
            if (ArrayUtility.IsNullOrEmpty(sprites))
                continue;

            sprites[0].enabled = false;
            if (breakLebel != 0 && i < breakLebel)
            {
                sprites[0].enabled = true;
            }
        }
    }
    /// <summary>
    /// Sets both the object and its child named "Card_Animation" to the same state, so the child's
    /// own active flag agrees with its parent. A null object is ignored.
    /// </summary>
    void OnChangeCardAnimation(GameObject obj,bool isEnabled)
    {
        if (obj != null) {
            obj.SetActive(isEnabled);
            obj.transform.FindChild("Card_Animation").gameObject.SetActive(isEnabled);
        }
    }
    #endregion


    #region property（プロパティ）

    /// <summary>
    /// The setter only copies data into the display fields and does not reset _init, so an already
    /// drawn card needs an Init call or a disable and enable cycle to show the new values.
    /// </summary>
    public UnitSimpleModel UnitModel
    {
        get { return _unitModel; }
        set
        {
            _unitModel = value;

            // RareDegree and StarCount both come from the master rarity, so the frame choice and
            // the star count move together.
            Name = value.unitMst.name;
            ShortName = value.unitMst.shortName;
            RareDegree = value.unitMst.rarity;
            StarCount = value.unitMst.rarity;
            Level = (int)value.unitLevel;
            Atk = value.attack;
            Def = value.defense;
            Hp = value.hp;
            LimitBreakLevel = value.limitBreakLevel;
            TeamName = value.unitMst.teamName;
            JobName = value.unitMst.jobName;
            Cost = value.unitMst.deckCost;

            // Sale amounts are copied only when sell info exists. Otherwise SaleMedal, SaleGold
            // and SalePoint keep their earlier values.
            if (value.sellInfo != null)
            {
                SaleMedal = value.sellInfo.medal;
                SaleGold = value.sellInfo.virtualMoney;
                SalePoint = value.sellInfo.unitGrowthPoint;
            }
            // Model-driven cards never show the level label or the level frame suffix.
            hasLevel = false;
            evolutionLevel = value.unitMst.evolutionLevel;
            // Any positive isLeader value counts as leader.
            isLeader = value.isLeader > 0 ? true : false;
            isParty = value.includeParty;
            isNew = value.unitMst.isNew;

            //売却可能かどうか
            isSold = false;
            // isSold becomes true when the master sell price has any positive part: growth points,
            // virtual money or medals. With no sell info it stays false.
            if (value.unitMst.sellInfo != null
                && (value.unitMst.sellInfo.price.unitGrowthPoint > 0
                    || value.unitMst.sellInfo.price.virtualMoney > 0
                    || value.unitMst.sellInfo.price.medal > 0)
                )
                isSold = true;

            //限界突破済みかどうか
            isLimitBreak = false;
            // isLimitBreak is set only when limit break info exists and names a target unit with a
            // positive master id.
            if (value.unitMst.limitBreakInfo != null
                && value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
                isLimitBreak = true;

            isInPresent = false;
            // Raw integers are cast straight to the enums. Values outside their ranges are handled
            // by the default paths in Init.
            type = (BattleType)value.unitMst.battleType;
            attr = (UnitAttribute)value.unitMst.attribute;
            showType = ShowPropertyType.Name;
            createDate = value.createDate;
            updateDate = value.updateDate;
            this.extendPoint = value.extendPoint;
            this.extendHpLv = value.extendHpLv;
            this.extendAttackLv = value.extendAttackLv;
            this.extendDefenseLv = value.extendDefenseLv;
            this.unitSuperSkillLevel = value.unitSuperSkillLevel;
            this.unitEsotericSkillLevel = value.unitEsotericSkillLevel;


            // The icon is looked up under "unit/icon" by the master image name plus ".png". When
            // no texture model is returned, the current texture stays on the card.
            TextureModel unitTexture = TextureListModel.GetTextureModel(
                "unit/icon",
                value.unitMst.img + ".png"
            );

            if (unitTexture != null)
            {
                this.UnitTexture.mainTexture = unitTexture.Texture;
            }
        }
    }

    /// <summary>
    /// Copies the same fields as UnitModel except the icon texture and the extend and skill levels,
    /// which keep their previous values. It writes the same backing field, so UnitModel's getter
    /// returns this model too.
    /// </summary>
    public UnitSimpleModel UnitModelNotDrawTexture
    {
        get { return _unitModel; }
        set
        {
            _unitModel = value;

            Name = value.unitMst.name;
            ShortName = value.unitMst.shortName;
            RareDegree = value.unitMst.rarity;
            StarCount = value.unitMst.rarity;
            Level = (int)value.unitLevel;
            Atk = value.attack;
            Def = value.defense;
            Hp = value.hp;
            LimitBreakLevel = value.limitBreakLevel;
            TeamName = value.unitMst.teamName;
            JobName = value.unitMst.jobName;
            Cost = value.unitMst.deckCost;

            if (value.sellInfo != null)
            {
                SaleMedal = value.sellInfo.medal;
                SaleGold = value.sellInfo.virtualMoney;
                SalePoint = value.sellInfo.unitGrowthPoint;
            }
            hasLevel = false;
            evolutionLevel = value.unitMst.evolutionLevel;
            isLeader = value.isLeader > 0 ? true : false;
            isParty = value.includeParty;
            isNew = value.unitMst.isNew;

            //売却可能かどうか
            isSold = false;
            if (value.unitMst.sellInfo != null
                && (value.unitMst.sellInfo.price.unitGrowthPoint > 0
                    || value.unitMst.sellInfo.price.virtualMoney > 0
                    || value.unitMst.sellInfo.price.medal > 0)
                )
                isSold = true;

            //限界突破済みかどうか
            isLimitBreak = false;
            if (value.unitMst.limitBreakInfo != null
                && value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
                isLimitBreak = true;

            isInPresent = false;
            type = (BattleType)value.unitMst.battleType;
            attr = (UnitAttribute)value.unitMst.attribute;
            showType = ShowPropertyType.Name;
            createDate = value.createDate;
            updateDate = value.updateDate;
        }
    }


    // プレゼント受取情報モデル
    public PresentReceiveModel PresentReceiveModel
    {
        get { return _presentReceiveModel; }
        set
        {
            // The integer flags of this model are compared against 1, so any other value means
            // false. Fields it does not assign, such as Level, Atk, Def, Hp, Cost and
            // LimitBreakLevel, keep their earlier values.
            _presentReceiveModel = value;

            Name = value.name;
            RareDegree = value.rarity;
            StarCount = value.rarity;
            hasLevel = false;
            evolutionLevel = value.evolutionLevel;
            isLeader = false;
            isParty = false;
            isLimitBreak = value.isLimitBreak == 1;

            isInPresent = (value.isPresent == 1) ? true : false;

            isNew =(value.isNew == 1) ? true : false;
            type = (BattleType)value.battleType;
            attr = (UnitAttribute)value.attribute;
            showType = ShowPropertyType.Name;

            TextureModel unitTexture = TextureListModel.GetTextureModel(
                "unit/icon",
                value.img + ".png"
            );

            if (unitTexture != null)
            {
                this.UnitTexture.mainTexture = unitTexture.Texture;
            }
        }
    }
    /// <summary>
    /// Master data only, so LimitBreakLevel is forced to 0, which turns off every LimitBreakSprites
    /// entry in Init, and party and leader flags are cleared.
    /// </summary>
    public UnitMstModel UnitMstModel
    {
        get { return _unitMstModel; }
        set
        {
            _unitMstModel = value;

            Name = value.name;
            // ShortName takes the full name, so the Name display shows the full name for
            // master-only cards.
            ShortName = value.name;
            JobName = value.jobName;
            TeamName = value.teamName;
            RareDegree = value.rarity;
            StarCount = value.rarity;
            hasLevel = false;
            evolutionLevel = value.evolutionLevel;
            isLeader = false;
            isParty = false;
            isSold = false;
            LimitBreakLevel = 0;

            //売却可能かどうか
            if (value.sellInfo != null
                && (value.sellInfo.price.unitGrowthPoint > 0
                    || value.sellInfo.price.virtualMoney > 0
                    || value.sellInfo.price.medal > 0)
                )
                isSold = true;

            //限界突破済みかどうか
            isLimitBreak = false;
            if (value.limitBreakInfo != null
                && value.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0)
                isLimitBreak = true;
          
            isInPresent = value.isPresent;
            isNew = value.isNew;
            type = (BattleType)value.battleType;
            attr = (UnitAttribute)value.attribute;
            showType = ShowPropertyType.Name;

            TextureModel unitTexture = TextureListModel.GetTextureModel(
                "unit/icon",
                value.img + ".png"
            );

            if (unitTexture != null)
            {
                this.UnitTexture.mainTexture = unitTexture.Texture;
            }
        }
    }

    // パーティユニット専用モデル
    public PartyUnitModel PartyModel
    {
        // Party cards carry no sale values, so the sale amounts are zeroed. isLeader and isParty
        // are forced false, which hides both party icons on these cards.
        get { return _partyModel; }
        set
        {
            _partyModel = value;

            Name = value.name;
            ShortName = value.shortName;
            TeamName = value.teamName;
            JobName = value.jobName;
            RareDegree = value.rarity;
            StarCount = value.rarity;
            Level = value.unitLevel;
            Atk = value.attack;
            Def = value.defense;
            Hp = value.hp;
            LimitBreakLevel = value.limitBreakLevel;
            Cost = value.deckCost;

            SaleMedal = 0;
            SaleGold = 0;
            SalePoint = 0;

            hasLevel = false;
            evolutionLevel = value.evolutionLevel;
            isLeader = false;
            isParty = false;
            isInPresent = false;

            type = (BattleType)value.battleType;
            attr = (UnitAttribute)value.attribute;
            showType = ShowPropertyType.Name;

            TextureModel unitTexture = TextureListModel.GetTextureModel(
                "unit/icon",
                value.img + ".png"
            );

            if (unitTexture != null)
            {
                this.UnitTexture.mainTexture = unitTexture.Texture;
            }
        }
    }




    /// <summary>
    /// コレクション用モデル
    /// </summary>
    public UnitDetailModel CollectionModel
    {
        // Collection cards zero the sale amounts and clear party flags. evolutionLevel,
        // LimitBreakLevel, ShortName, JobName and TeamName are not assigned here and keep their
        // earlier values.
        get { return _collectionModel; }
        set
        {
            _collectionModel = value;

            Name = value.name;
            RareDegree = value.rarity;
            StarCount = value.rarity;
            Level = value.unitLevel;
            Atk = value.attack;
            Def = value.defense;
            Hp = value.hp;
            Cost = value.deckCost;

            SaleMedal = 0;
            SaleGold = 0;
            SalePoint = 0;

            hasLevel = false;

            isLeader = false;
            isParty = false;

            isInPresent = false;

            type = (BattleType)value.battleType;
            attr = (UnitAttribute)value.attribute;
            showType = ShowPropertyType.Name;

            TextureModel unitTexture = TextureListModel.GetTextureModel(
                "unit/icon",
                value.img + ".png"
            );

            if (unitTexture != null)
            {
                this.UnitTexture.mainTexture = unitTexture.Texture;
            }
        }
    }

	/**********
	 * Setter
	 * */
    public void SetEnable()
    {
        // Clears the message and hides the overlay. It works apart from Init and _init, so it can
        // be called at any time after the references are set.
        this.DisableLabel.text = string.Empty;
        this.DisableSprite.SetActive(false);
    }


    /// <summary>
    /// 使用不可のメッセージつきで使用不可にする
    /// </summary>
    /// <param name="message"></param>
    public void SetDisable(string message)
    {
        // Shows the disable overlay with the given text. Calling SetEnable undoes both steps.
        this.DisableLabel.text = message;
        this.DisableSprite.SetActive(true);
    }

    /// <summary>
    /// The check-mark object is optional. When it is null, the call does nothing.
    /// </summary>
    public void SetLimitbreakable(bool b)
    {
        if (this.LimitbreakableSprite != null)
        {
            this.LimitbreakableSprite.SetActive(b);
        }
    }

    /// <summary>
    /// Called by NGUI while the card is dragged. Disabling the LongPressTrigger on the same object
    /// keeps a drag from also counting as a long press.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        // ドラッグしたら長押し処理を消す
        var trigger = GetComponent<LongPressTrigger>();

        if (trigger)
        {
            trigger.enabled = false;
        }
    }

    /// <summary>
    /// NGUI calls this on press and release. Only the release, where pressed is false, matters
    /// here.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (!pressed)
        {
            // Re-enables the trigger that OnDrag may have disabled, so the next press can be a
            // long press again. Objects without a LongPressTrigger are skipped.
            var trigger = GetComponent<LongPressTrigger>();

            if (trigger)
            {
                trigger.enabled = true;
            }

        }
    }
    #endregion
}
