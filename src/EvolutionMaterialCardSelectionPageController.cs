/*
 * Builds the evolution confirmation screen for one unit. It reads the UnitEvolutionDetailModel
 * from DataBase and shows the unit's current and post-evolution stats, resistances and skills side
 * by side. It also checks three conditions (required level, owned materials, gold) before it
 * enables the evolution button. OnEnable does the whole build and hands the material and gold
 * check to setEvolutionMaterial, which sets the isBaseOK and isGoldOK flags that OnEnable reads
 * afterwards to light the condition indicators. Pressing evolution sends a request to the unit
 * evolution endpoint, stores the server's result in DataBase and moves to the evolution effect
 * page. The help, hint and skill popups raise widget depths and reroute footer input while open,
 * and their close handlers undo those changes.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Derives from UIControllerBase, which supplies the RegistUIButton and UnregistUIButton calls used
/// below to bind and unbind button handlers.
/// </summary>
public class EvolutionMaterialCardSelectionPageController : UIControllerBase
{
    /// <summary>
    /// Pairs of indicator objects, one OK and one NO for each of base materials, level and gold.
    /// setRequireLabelSpriteOff hides all six, and OnEnable then activates one object from each
    /// pair.
    /// </summary>
    [Serializable]
    public class EvolutionCondition
    {
        public GameObject BaseOK;
        public GameObject BaseNO;
        public GameObject LvOK;
        public GameObject LvNO;
        public GameObject GoldOK;
        public GameObject GoldNO;
    }
    
    public enum EvolutionLevelStatus
    {
        zero = 0,
        one = 1,
        two = 2,
        three = 3,
        four = 4
    }

    /// <summary>
    /// Number of material slots on screen. SpriteMaterial, LabelMaterial and LabelMaterialNum must
    /// each hold at least this many entries, because setEvolutionMaterial indexes them from 0 up to
    /// MaterialMax - 1. Materials past this count still add to the gold total but get no slot.
    /// </summary>
    private const int MaterialMax = 5;

    /// <summary>
    /// Tint applied to the evolution button's sprite and label when it is disabled, whether by
    /// unmet conditions or while an evolution request is running.
    /// </summary>
    public Color DisableColor;
    /// <summary>
    /// Results of the three evolution checks. isLvOK is set in OnEnable from the unit's level, and
    /// isBaseOK and isGoldOK are set by setEvolutionMaterial. OnEnable reads all three after that
    /// call to choose which condition indicators to show.
    /// </summary>
    private bool isLvOK = true;
    private bool isBaseOK = true;
    private bool isGoldOK = true;

    public GameObject UnitTopButton;
    public GameObject EvolutionButton;
    public GameObject SaleButton;
    public GameObject BaseChangeButton;
    public GameObject EsotericSkillButton;
    public GameObject EsotericSkillBlackBg;
    public GameObject EsotericSkillReturnButton;
    public GameObject LeaderSkillButton;
    public GameObject LeaderSkillBlackBg;
    public GameObject LeaderSkillReturnButton;
    public GameObject EsotericSkillPopup;
    public GameObject LeaderSkillPopup;
    public GameObject HelpWindow;
    public GameObject HintWindow;
    public GameObject UpStatus;
    public GameObject HelpButton;
    public GameObject HelpCloseButton;
    public GameObject CompositionButton;
    public GameObject ReturnButton;
    public GameObject QuestButton;
    public GameObject HintButton;
    public GameObject HintImage;
    public GameObject HintCloseButton;
    public GameObject ChengeHintButton;
    public GameObject ChengeHelpButton;
    public GameObject SubttlDankai;
    public GameObject UpStatusPanel;

    /// <summary>
    /// Parent for the unit thumbnail and the animated character model. CreateThumbnail clears its
    /// children, and ChangeUnitObjectDepth shifts the depth of every widget beneath it.
    /// </summary>
    public Transform UnitTrans;
    public GameObject UnitBase;
    /// <summary>
    /// Star objects for the rarity rows. setRareStar activates the first rarity entries of each
    /// array and hides the rest.
    /// </summary>
    public GameObject[] RarityStarsBeforeEvo;
    public GameObject[] RarityStarsAfterEvo;
    public UILabel NeedLv;
    public UILabel LabelLv;
    public UILabel LabelHp;
    public UILabel LabelAtkName;
    public UILabel LabelAtk;
    public UILabel LabelDef;
    public UILabel LabelCost;
    public UILabel LabelAttribute;
    public UILabel LabelEsotericSkillName;
    public UILabel LabelEsotericSkillStatment;
    public UILabel LabelLeaderSkillName;
    public UILabel LabelLeaderSkillStatment;
    public UILabel LabelGold;
    public UILabel LabelAfterLv;
    public UILabel LabelAfterHp;
    public UILabel LabelAfterAtk;
    public UILabel LabelAfterDef;
    public UILabel LabelAfterCost;
    public UILabel LabelAfterAttribute;
    public UILabel LabelAfterEsotericSkillName;
    public UILabel LabelAfterEsotericSkillStatment;
    public UILabel LabelAfterLeaderSkillName;
    public UILabel LabelAfterLeaderSkillStatment;
    public UILabel LabelConsumeGold;
    public UILabel LabelEvolutionLevel;
    public UILabel LabelEvolutionExpresion;
    /// <summary>
    /// Parallel arrays indexed by material slot from 0 to MaterialMax - 1: the name label, the
    /// owned/needed count label and the material icon.
    /// </summary>
    public UILabel[] LabelMaterial;
    public UILabel[] LabelMaterialNum;
    public UISprite[] SpriteMaterial;

    public EvolutionCondition EvolutionConditions;

    /// <summary>
    /// Resistance gauges before evolution, wired in OnEnable in the order poison, paralysis,
    /// petrifaction, silence, darkness, curse. Each must have children named "0" to "3" for
    /// setSkillCount to find.
    /// </summary>
    public GameObject Skill1;
    public GameObject Skill2;
    public GameObject Skill3;
    public GameObject Skill4;
    public GameObject Skill5;
    public GameObject Skill6;
    /// <summary>
    /// The same six resistance gauges for the evolved unit. They are filled with the difference
    /// from the current unit so that gained pips can be highlighted.
    /// </summary>
    public GameObject SkillAfter1;
    public GameObject SkillAfter2;
    public GameObject SkillAfter3;
    public GameObject SkillAfter4;
    public GameObject SkillAfter5;
    public GameObject SkillAfter6;

    /// <summary>
    /// Its UICamera event mask is switched to LAYER_NONE while the evolution request runs, and back
    /// to LAYER_DEFAULT when the page is rebuilt or the request fails.
    /// </summary>
    public GameObject NGUICamera;

    /// <summary>
    /// Animated character instance created in OnEnable under UnitTrans. It is passed along in each
    /// UnitSelectedModel this page writes.
    /// </summary>
    private GameObject dotUnit;
    /// <summary>
    /// Total gold computed by setEvolutionMaterial. OnEvolutionFinish subtracts it from the cached
    /// user's money after evolution.
    /// </summary>
    private int requiredGold;
    /// <summary>
    /// X and Z scale for the Transparent_Black overlay on material icons. Only the Y scale varies
    /// with how many of the material the user owns.
    /// </summary>
    private float positionScale = 1f;
    public EvolutionLevelStatus evolutionLevel;

    /// <summary>
    /// During the first-evolution tutorial only the evolution button is bound, so every other
    /// button on the page does nothing; otherwise all buttons are bound. Handlers are named by
    /// string, so renaming any handler method needs the matching string changed here. The null
    /// checks let a prefab leave any button unassigned.
    /// </summary>
    void Awake()
    {
        if (TutorialManager.IsFirstEvolution())
        {
            if (EvolutionButton != null)
            {
                RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
        }
        else
        {

            if (UnitTopButton != null)
            {
                RegistUIButton(UnitTopButton, "OnUnitTopButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (ReturnButton != null)
            {
                RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (EvolutionButton != null)
            {
                RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (BaseChangeButton != null)
            {
                RegistUIButton(BaseChangeButton, "OnBaseChangeButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (HelpButton != null)
            {
                RegistUIButton(HelpButton, "OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (HelpCloseButton != null)
            {
                RegistUIButton(HelpCloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (SaleButton != null)
            {
                RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (CompositionButton != null)
            {
                RegistUIButton(CompositionButton, "OnCompositionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (QuestButton != null)
            {
                RegistUIButton(QuestButton, "OnEventQuestClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (EsotericSkillButton != null)
            {
                RegistUIButton(EsotericSkillButton, "OnEsotericSkillButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (EsotericSkillReturnButton != null)
            {
                RegistUIButton(EsotericSkillReturnButton, "OnEsotericSkillReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (LeaderSkillButton != null)
            {
                RegistUIButton(LeaderSkillButton, "OnLeaderSkillButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (LeaderSkillReturnButton != null)
            {
                RegistUIButton(LeaderSkillReturnButton, "OnLeaderSkillReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (HintButton != null)
            {
                RegistUIButton(HintButton, "OnHintButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (HintCloseButton != null)
            {
                RegistUIButton(HintCloseButton, "OnHintCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (ChengeHintButton != null)
            {
                RegistUIButton(ChengeHintButton, "OnChengeHintButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (ChengeHelpButton != null)
            {
                RegistUIButton(ChengeHelpButton, "OnChengeHelpButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
        }
    }


    /// <summary>
    /// Rebuilds the whole page each time it becomes active, and is also called directly when the
    /// evolution request fails. The indicators are hidden first so that one object of each OK/NO
    /// pair can be switched on fresh at the end.
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture();
        setRequireLabelSpriteOff();

        // In the first-evolution tutorial the overlay page is loaded additively on top of this
        // one, and building continues below.
        if (TutorialManager.IsFirstEvolution())
        {
            PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null);
        }

        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();
        // Without detail data nothing can be shown, so the page keeps whatever state it already
        // had.
        if (detailModel == null)
        {
            return;
        }

        // When the first-normal-summon tutorial check is true, nothing is drawn here. After one
        // second the tutorial status is advanced through a connection, and this same page is
        // loaded again additively with a conversation pretask.
        if (TutorialManager.IsFirstNormalSummon())
        {
            CoroutineUtility.Instance.WaitAndExecute(1f, () =>
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEvolutionStart, (api) =>
                {
                    BasicConnectionUtility.Instance.StartConnection(api, () =>
                    {
                        PageSwitchManager.Instance.SwitchPage("evolution_material_card_selection_page"
                            , PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional,
                            new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEvolutionStart, false));
                    });
                });
            });

            return;
        }
        UserDataModel user = detailModel.user;
        UnitSimpleModel unitData = detailModel.unitData;
        UnitSimpleModel unitDataAftereEvolution = detailModel.unitDataAfterEvolution;

        // The thumbnail is created before the character model because CreateThumbnail destroys
        // every existing child of UnitTrans. Creating the model first would get it removed at the
        // end of the frame.
        GameObject unit = CreateThumbnail(unitData);

        // Loads the character model from the "lightcharacter" asset bundle by the unit's asset
        // name, parents it under UnitTrans and resets its transform.
        AssetbundleModel assetbundleModel = AssetbundleListModel.GetAssetbundleModel("lightcharacter", unitData.unitMst.assetName);
        dotUnit = GameObject.Instantiate(assetbundleModel.Assetbundle.mainAsset) as GameObject;
        dotUnit.transform.parent = UnitTrans;
        GameObjectUtility.Reset(dotUnit);

        LabelHp.text = unitData.hp.ToString();
        LabelAtk.text = unitData.attack.ToString();
        // Units whose battleType is 4 get a different caption for this value; the number shown is
        // still the attack field.
        LabelAtkName.text = unitData.unitMst.battleType == 4 ? "回復力" : "攻撃力";
        LabelDef.text = unitData.defense.ToString();
        LabelCost.text = unitData.unitMst.deckCost.ToString();
        LabelAttribute.text = setEvolutionAttribute(unitData.unitMst.attribute);
        // Sets the star sprite. A unit already past evolution level 0 uses "icon_star_g" on every
        // star, otherwise "icon_star_s". setRareStar then decides how many stars are visible.
        if (unitData.unitMst.evolutionLevel > 0)
        {
            foreach (GameObject star in this.RarityStarsBeforeEvo)
            {
                star.GetComponent<UISprite>().spriteName = "icon_star_g";
            }
        }
        else
        {
            foreach (GameObject star in this.RarityStarsBeforeEvo)
            {
                star.GetComponent<UISprite>().spriteName = "icon_star_s";
            }
        }
        setRareStar(unitData.unitMst.rarity, RarityStarsBeforeEvo);
        // The current level cap is the base maximum plus one addLevel per limit break. For
        // example, defaultMaxLevel 50, addLevel 5 and limitBreakLevel 2 give 60.
        int defaultLvMax1 = (unitData.unitStatusMst.defaultMaxLevel + (unitData.unitStatusMst.addLevel * unitData.limitBreakLevel));
        // Below the required evolution level, the current level is shown in red with the required
        // level beside it and isLvOK is cleared. setEvolutionMaterial repeats this level check
        // when it decides whether the button is enabled.
        if (unitData.unitMst.evolutionableLevel > unitData.unitLevel)
        {
            LabelLv.text = string.Format("[ff0000]{0}[-]/{1}", unitData.unitLevel, defaultLvMax1);
            NeedLv.text = string.Format("[ff0000](必要Lv {0})[-]", unitData.unitMst.evolutionableLevel);
            this.isLvOK = false;
        }
        else
        {
            LabelLv.text = string.Format("{0}/{1}", unitData.unitLevel, defaultLvMax1);
            NeedLv.text = string.Empty;
            this.isLvOK = true;
        }
        // The post-evolution cap uses the same formula on the evolved unit's data. When it is
        // higher, the cap is coloured and the gain appended; for example, 60 before and 70 after
        // shows "…/70 (+10)".
        int defaultLvMax2 = (unitDataAftereEvolution.unitStatusMst.defaultMaxLevel + (unitDataAftereEvolution.unitStatusMst.addLevel * unitDataAftereEvolution.limitBreakLevel));
        if (defaultLvMax2 > defaultLvMax1)
        {
            int sa = defaultLvMax2 - defaultLvMax1;
            LabelAfterLv.text = string.Format("{0}/[FEB00A]{1}[-] [4ac11a](+{2})[-]", unitDataAftereEvolution.unitLevel, defaultLvMax2, sa);
        }
        else
        {
            LabelAfterLv.text = string.Format("{0}/{1}", unitDataAftereEvolution.unitLevel, defaultLvMax2);
        }

        // Each stat below follows the same pattern. If the evolved value is higher, it is coloured
        // and followed by the increase, so HP 1000 to 1200 shows "1200 (+200)". If it is equal or
        // lower, only the plain new value is shown.
        if (unitDataAftereEvolution.hp > unitData.hp)
        {
            int sa = unitDataAftereEvolution.hp - unitData.hp;
            LabelAfterHp.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", unitDataAftereEvolution.hp, sa);
        }
        else
        {
            LabelAfterHp.text = unitDataAftereEvolution.hp.ToString();
        }
        if (unitDataAftereEvolution.unitMst.deckCost > unitData.unitMst.deckCost)
        {
            int sa = unitDataAftereEvolution.unitMst.deckCost - unitData.unitMst.deckCost;
            LabelAfterCost.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", unitDataAftereEvolution.unitMst.deckCost, sa);
        }
        else
        {
            LabelAfterCost.text = unitDataAftereEvolution.unitMst.deckCost.ToString();
        }
        if (unitDataAftereEvolution.attack > unitData.attack)
        {
            int sa = unitDataAftereEvolution.attack - unitData.attack;
            LabelAfterAtk.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", unitDataAftereEvolution.attack, sa);
        }
        else
        {
            LabelAfterAtk.text = unitDataAftereEvolution.attack.ToString();
        }
        if (unitDataAftereEvolution.defense > unitData.defense)
        {
            int sa = unitDataAftereEvolution.defense - unitData.defense;
            LabelAfterDef.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", unitDataAftereEvolution.defense, sa);
        }
        else
        {
            LabelAfterDef.text = unitDataAftereEvolution.defense.ToString();
        }
        // The visible count of post-evolution stars comes from the evolved unit's rarity; this
        // method does not change their sprite names.
        setRareStar(unitDataAftereEvolution.unitMst.rarity, this.RarityStarsAfterEvo);

        // Template for the next-evolution description. The stage label and the second part of the
        // text depend on the evolved unit's evolutionLevel (1 to 4) and on which group its
        // unitUniqueId falls in. Any other evolutionLevel leaves both labels as they were.
        string lavelExpeesion = "次の覚醒で{0}";
        // One unitUniqueId gets its own text set, the ids listed in the next branch share a second
        // set, and every other unit falls through to the default set.
        if (unitDataAftereEvolution.unitMst.unitUniqueId == 50001)
        {
            switch (unitDataAftereEvolution.unitMst.evolutionLevel)
            {
                case 1:
                    LabelEvolutionLevel.text = "第１段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス＆レアリティ＆状態異常耐性[-]がＵＰするよ!!");
                    break;
                case 2:
                    LabelEvolutionLevel.text = "第２段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス＆属性効果＆奥義[-]が強化されるよ!!");
                    break;
                case 3:
                    LabelEvolutionLevel.text = "第３段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスＵＰ＆リーダースキル[-]が強化されるよ!!");
                    break;
                case 4:
                    LabelEvolutionLevel.text = "第４段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスＵＰ＆奥義[-]が強化されるよ!!");
                    break;
                default:
                    break;
            }
        }
        else if (unitDataAftereEvolution.unitMst.unitUniqueId == 10001
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10002 
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10003
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10004
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10005
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10007
                || unitDataAftereEvolution.unitMst.unitUniqueId == 40002
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10011
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10012
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10013
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10014
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10015
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10041
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10042
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10043
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10044
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10045
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10051
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10052
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10053
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10054
                || unitDataAftereEvolution.unitMst.unitUniqueId == 10055
               )
        {

            switch (unitDataAftereEvolution.unitMst.evolutionLevel)
            {
                case 1:
                    LabelEvolutionLevel.text = "第１段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス＆レアリティ[-]がＵＰするよ!!");
                    break;
                case 2:
                    LabelEvolutionLevel.text = "第２段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスUP＆属性効果[-]が強化されるよ!!");
                    break;
                case 3:
                    LabelEvolutionLevel.text = "第３段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス[-]がＵＰするよ!!");
                    break;
                case 4:
                    LabelEvolutionLevel.text = "第４段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス[-]がＵＰするよ!!");
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (unitDataAftereEvolution.unitMst.evolutionLevel)
            {
                case 1:
                    LabelEvolutionLevel.text = "第１段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータス＆レアリティ＆状態異常耐性[-]がＵＰするよ!!");
                    break;
                case 2:
                    LabelEvolutionLevel.text = "第２段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスＵＰ＆属性効果[-]が強化されるよ!!");
                    break;
                case 3:
                    LabelEvolutionLevel.text = "第３段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスＵＰ＆リーダースキル[-]が強化されるよ!!");
                    break;
                case 4:
                    LabelEvolutionLevel.text = "第４段階";
                    LabelEvolutionExpresion.text = string.Format(lavelExpeesion, "[e8d003]ステータスＵＰ＆奥義強化＆二つ名[-]が変化するよ!!");
                    break;
                default:
                    break;
            }
        }
        // The esoteric skill button is clickable only when evolution changes the skill; otherwise
        // a dark cover is shown and its collider is disabled. The leader skill button below
        // follows the same rule, and OnHintCloseButtonClicked repeats this logic.
        if (unitData.unitMst.esotericSkillMstId != unitDataAftereEvolution.unitMst.esotericSkillMstId)
        {
            EsotericSkillBlackBg.SetActive(false);
            EsotericSkillButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            EsotericSkillBlackBg.SetActive(true);
            EsotericSkillButton.GetComponent<BoxCollider>().enabled = false;
        }
        if (unitData.unitMst.leaderSkillMstId != unitDataAftereEvolution.unitMst.leaderSkillMstId)
        {
            LeaderSkillBlackBg.SetActive(false);
            LeaderSkillButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            LeaderSkillBlackBg.SetActive(true);
            LeaderSkillButton.GetComponent<BoxCollider>().enabled = false;
        }

        // Shows the user's gold plainly. setEvolutionMaterial then fills in the required gold and
        // turns this label red if the user has too little.
        LabelGold.text = user.virtualMoney.ToString();
        LabelConsumeGold.text = "0";

        // Must run before the condition indicators below, because it sets isBaseOK, isGoldOK and
        // the evolution button's state.
        setEvolutionMaterial(detailModel, user);

        // Current resistances are drawn with no difference, so no pip is highlighted.
        setSkillCount(Skill1, unitData.unitMst.poisonResistance);
        setSkillCount(Skill2, unitData.unitMst.paralysisResistance);
        setSkillCount(Skill3, unitData.unitMst.petrifactionResistance);
        setSkillCount(Skill4, unitData.unitMst.silenceResistance);
        setSkillCount(Skill5, unitData.unitMst.darknessResistance);
        setSkillCount(Skill6, unitData.unitMst.curseResistance);

        // Evolved resistances pass the increase so setSkillCount can mark newly gained pips. A
        // zero or negative difference highlights nothing.
        setSkillCount(SkillAfter1, unitDataAftereEvolution.unitMst.poisonResistance, unitDataAftereEvolution.unitMst.poisonResistance - unitData.unitMst.poisonResistance);
        setSkillCount(SkillAfter2, unitDataAftereEvolution.unitMst.paralysisResistance, unitDataAftereEvolution.unitMst.paralysisResistance - unitData.unitMst.paralysisResistance);
        setSkillCount(SkillAfter3, unitDataAftereEvolution.unitMst.petrifactionResistance, unitDataAftereEvolution.unitMst.petrifactionResistance - unitData.unitMst.petrifactionResistance);
        setSkillCount(SkillAfter4, unitDataAftereEvolution.unitMst.silenceResistance, unitDataAftereEvolution.unitMst.silenceResistance - unitData.unitMst.silenceResistance);
        setSkillCount(SkillAfter5, unitDataAftereEvolution.unitMst.darknessResistance, unitDataAftereEvolution.unitMst.darknessResistance - unitData.unitMst.darknessResistance);
        setSkillCount(SkillAfter6, unitDataAftereEvolution.unitMst.curseResistance, unitDataAftereEvolution.unitMst.curseResistance - unitData.unitMst.curseResistance);

        // Replaces the stored selection with a new model that carries the same unit object, this
        // page's character model and the current unit data. It then reinitializes that unit's
        // UnitBaseController with the new data.
        UnitSelectedModel unitSelected = DataBase.Instance.GetModel<UnitSelectedModel>();
        if (unitSelected != null)
        {
            UnitSelectedModel model = ScriptableObject.CreateInstance<UnitSelectedModel>();
            model.unit = unitSelected.unit;
            model.dotUnit = dotUnit;
            model.unitModel = detailModel.unitData;
            DataBase.Instance.SetModel<UnitSelectedModel>(model);

            UnitBaseController unitBase = model.unit.GetComponent<UnitBaseController>();
            unitBase.UnitModel = model.unitModel;
            unitBase.Init();
        }

        // Activates one object of each OK/NO pair. This relies on setRequireLabelSpriteOff having
        // hidden all six at the start.
        if (isLvOK)
        {
            this.EvolutionConditions.LvOK.SetActive(true);
        }
        else
        {
            this.EvolutionConditions.LvNO.SetActive(true);
        }

        if (isBaseOK)
        {
            this.EvolutionConditions.BaseOK.SetActive(true);
        }
        else
        {
            this.EvolutionConditions.BaseNO.SetActive(true);
        }

        if (isGoldOK)
        {
            this.EvolutionConditions.GoldOK.SetActive(true);
        }
        else
        {
            this.EvolutionConditions.GoldNO.SetActive(true);
        }

        // Restores touch input on the default layer, which OnEvolutionButtonClicked blocks during
        // the request.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        // Runs last so that the help window opens over a fully built page.
        this.StartTutorialWhenIsNeeded();
    }

    /// <summary>
    /// Return, top and base change all go back to the base card selection page with a clean load.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask());
    }

    public void OnUnitTopButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask());
    }

    public void OnBaseChangeButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask());
    }

    /// <summary>
    /// During the first-enhancement tutorial this navigates only when the selected unit's unitMstId
    /// is 50001; for any other unit the press does nothing. Outside that tutorial it always goes to
    /// the enhancement page.
    /// </summary>
    public void OnCompositionButtonClicked()
    {
        if (TutorialManager.IsFirstEnhancement())
        {
            UnitSelectedModel model = DataBase.Instance.GetModel<UnitSelectedModel>();
            if (model.unitModel.unitMstId == 50001)
            {
                PageSwitchManager.Instance.SwitchPage("enhancement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask());
            }
        }
        else
        {
            PageSwitchManager.Instance.SwitchPage("enhancement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask());
        }
    }

    /// <summary>
    /// Starts the evolution. It refreshes the stored selection, disables the button, blocks all
    /// NGUI input and sends the request.
    /// </summary>
    public void OnEvolutionButtonClicked()
    {
        UnitSelectedModel model = DataBase.Instance.GetModel<UnitSelectedModel>();
        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();

        // Both models are required. Without either, the press is ignored and the button stays as
        // it was.
        if (model == null || detailModel == null)
        {
            return;
        }

        UnitSelectedModel newModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
        newModel.unit = model.unit;
        newModel.dotUnit = dotUnit;
        newModel.unitModel = detailModel.unitData;
        DataBase.Instance.SetModel<UnitSelectedModel>(newModel);

        // Disabling the collider and tinting the button keep a second press from sending another
        // request while this one is pending.
        EvolutionButton.collider.enabled = false;
        EvolutionButton.GetComponentInChildren<UISprite>().color = this.DisableColor;
        EvolutionButton.transform.FindChild("Background/Label").GetComponent<UIGradientLabel>().color = this.DisableColor;

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

        // The request names the unit by unitDataId. OnReceiveUnitEvolutionDetailInfo handles the
        // decoded UnitEvolutionDetailRes, and OnEvolutionFinish is passed as the completion
        // callback. OnEvolutionFinish reads unitDataAfterEvolution from the
        // UnitEvolutionDetailModel held in DataBase, which the response handler replaces on
        // success.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>(
            string.Format("/unit/evolution?unit_data_id={0}", newModel.unitModel.unitDataId), OnReceiveUnitEvolutionDetailInfo);

        BasicConnectionUtility.Instance.StartConnection(api, OnEvolutionFinish);
    }

    /// <summary>
    /// Opens the help window with a fade-in and raises the unit widgets by 100 depth.
    /// OnHelpCloseButtonClicked lowers them by the same amount, so opens and closes must stay
    /// paired. While help is open, the base change and evolution buttons are disabled, footer input
    /// is cut off and the footer is moved onto the default layer.
    /// </summary>
    public void OnHelpButtonClicked()
    {
        HelpWindow.SetActive(true);
        // The window is activated first because GetComponentsInChildren without arguments skips
        // inactive objects, so its widgets would otherwise not be found.
        UIWidget[] UIWidgetList = HelpWindow.GetComponentsInChildren<UIWidget>();
        StartCoroutine(UIWidgetFadein(UIWidgetList));

        ChangeUnitObjectDepth(100);

        BaseChangeButton.GetComponent<BoxCollider>().enabled = false;
        EvolutionButton.GetComponent<BoxCollider>().enabled = false;
        EvolutionButton.GetComponentInChildren<UISprite>().color = Color.white;
        EvolutionButton.transform.FindChild("Background/Label").GetComponent<UIGradientLabel>().color = Color.white;

        HelpButton.SetActive(false);

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Reverses OnHelpButtonClicked. The evolution button is not re-enabled directly. Instead,
    /// setEvolutionMaterial recomputes its state from the stored detail data and enables it only if
    /// every condition holds. The tutorial status is then marked as help finished.
    /// </summary>
    public void OnHelpCloseButtonClicked()
    {
        HelpWindow.SetActive(false);

        ChangeUnitObjectDepth(-100);
        BaseChangeButton.GetComponent<BoxCollider>().enabled = true;

        UnitEvolutionDetailModel detail = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();
        if (detail != null)
        {
            UserDataModel user = detail.user;
            setEvolutionMaterial(detail, user);
        }

        TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEvolutionHelpEnd);

        HelpButton.SetActive(true);

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Opens the hint window with a fade-in. Besides the +100 depth shift on the unit widgets, it
    /// sets fixed depths on the status, hint image and stage panels, which OnHintCloseButtonClicked
    /// resets to 0 and 6. It also disables and greys both skill buttons whether or not the skills
    /// change.
    /// </summary>
    public void OnHintButtonClicked()
    {
        HintWindow.SetActive(true);

        UIWidget[] UIWidgetList = HintWindow.GetComponentsInChildren<UIWidget>();
        StartCoroutine(UIWidgetFadein(UIWidgetList));

        ChangeUnitObjectDepth(100);

        this.UpStatus.gameObject.GetComponent<UIPanel>().depth = 1;
        this.HintImage.gameObject.GetComponent<UISprite>().depth = 135;
        this.SubttlDankai.gameObject.GetComponent<UIPanel>().depth = 1;
        this.UpStatusPanel.gameObject.GetComponent<UIPanel>().depth = 133;

        HintButton.GetComponent<BoxCollider>().enabled = false;
        this.EsotericSkillButton.GetComponent<BoxCollider>().enabled = false;
        this.LeaderSkillButton.GetComponent<BoxCollider>().enabled = false;
        HelpButton.SetActive(false);

        EsotericSkillBlackBg.SetActive(true);
        LeaderSkillBlackBg.SetActive(true);
        EsotericSkillButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeaderSkillButton.GetComponentInChildren<UISprite>().color = Color.gray;

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Reverses OnHintButtonClicked. It restores the depths, then recomputes each skill button's
    /// enabled state from the stored detail data using the same rule as OnEnable, because opening
    /// the hint disabled both buttons.
    /// </summary>
    public void OnHintCloseButtonClicked()
    {

        HintWindow.SetActive(false);

        ChangeUnitObjectDepth(-100);

        UpStatus.gameObject.GetComponent<UIPanel>().depth = 0;
        this.HintImage.gameObject.GetComponent<UISprite>().depth = 6;
        HintButton.GetComponent<BoxCollider>().enabled = true;

        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();
        UnitSimpleModel unitData = detailModel.unitData;
        UnitSimpleModel unitDataAftereEvolution = detailModel.unitDataAfterEvolution;

        if (unitData.unitMst.esotericSkillMstId != unitDataAftereEvolution.unitMst.esotericSkillMstId)
        {
            EsotericSkillBlackBg.SetActive(false);
            EsotericSkillButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            EsotericSkillBlackBg.SetActive(true);
            EsotericSkillButton.GetComponent<BoxCollider>().enabled = false;
        }
        if (unitData.unitMst.leaderSkillMstId != unitDataAftereEvolution.unitMst.leaderSkillMstId)
        {
            LeaderSkillBlackBg.SetActive(false);
            LeaderSkillButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            LeaderSkillBlackBg.SetActive(true);
            LeaderSkillButton.GetComponent<BoxCollider>().enabled = false;
        }

        SubttlDankai.gameObject.GetComponent<UIPanel>().depth = 0;
        UpStatusPanel.gameObject.GetComponent<UIPanel>().depth = 0;

        HelpButton.SetActive(true);

        EsotericSkillButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeaderSkillButton.GetComponentInChildren<UISprite>().color = Color.white;

        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closing help before opening the hint keeps the unit widget depth shift balanced: -100 then
    /// +100 leaves a single +100 offset for the window now open.
    /// </summary>
    public void OnChengeHelpButtonClicked()
    {
        OnHelpCloseButtonClicked();
        OnHintButtonClicked();
    }

    /// <summary>
    /// Same swap in the other direction, closing the hint before opening help so the depth offset
    /// stays at one +100.
    /// </summary>
    public void OnChengeHintButtonClicked()
    {
        OnHintCloseButtonClicked();
        OnHelpButtonClicked();
    }

    public void OnSaleButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask());
    }

    /// <summary>
    /// Opens the esoteric skill popup, adds 100 to the depth of each of its widgets, and fills in
    /// the current and evolved skill names and statements, with the names passed through
    /// UILabelUtility.ReplaceNewLine. The footer stays on the default layer until
    /// OnEsotericSkillReturnButtonClicked restores it.
    /// </summary>
    public void OnEsotericSkillButtonClicked()
    {
        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();
        if (detailModel == null)
        {
            return;
        }

        this.EsotericSkillPopup.SetActive(true);
        UIWidget[] UIWidgetList = EsotericSkillPopup.GetComponentsInChildren<UIWidget>();

        foreach (UIWidget widget in UIWidgetList)
        {
            widget.depth += 100;
        }

        UnitSimpleModel unitData = detailModel.unitData;
        UnitSimpleModel unitDataAftereEvolution = detailModel.unitDataAfterEvolution;

        this.LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unitData.unitMst.esotericSkillMst.name);
        this.LabelEsotericSkillStatment.text = unitData.unitMst.esotericSkillMst.statement;
        this.LabelAfterEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unitDataAftereEvolution.unitMst.esotericSkillMst.name);
        this.LabelAfterEsotericSkillStatment.text = unitDataAftereEvolution.unitMst.esotericSkillMst.statement;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnEsotericSkillReturnButtonClicked()
    {
        this.EsotericSkillPopup.SetActive(false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Works like the esoteric popup, but returns without opening when evolution does not change
    /// the leader skill. Statements are trimmed before newline replacement.
    /// </summary>
    public void OnLeaderSkillButtonClicked()
    {
        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();
        if (detailModel == null)
        {
            return;
        }

        UnitSimpleModel unitData = detailModel.unitData;
        UnitSimpleModel unitDataAftereEvolution = detailModel.unitDataAfterEvolution;

        if (unitData.unitMst.leaderSkillMstId == unitDataAftereEvolution.unitMst.leaderSkillMstId)
        {
            return;
        }

        this.LeaderSkillPopup.SetActive(true);
        UIWidget[] UIWidgetList = LeaderSkillPopup.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in UIWidgetList)
        {
            widget.depth += 100;
        }

        this.LabelLeaderSkillName.text = unitData.unitMst.leaderSkill.name;
        this.LabelLeaderSkillStatment.text = UILabelUtility.ReplaceNewLine(unitData.unitMst.leaderSkill.statement.Trim());
        this.LabelAfterLeaderSkillName.text = unitDataAftereEvolution.unitMst.leaderSkill.name;
        this.LabelAfterLeaderSkillStatment.text = UILabelUtility.ReplaceNewLine(unitDataAftereEvolution.unitMst.leaderSkill.statement.Trim());

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void OnLeaderSkillReturnButtonClicked()
    {
        this.LeaderSkillPopup.SetActive(false);

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }


    /// <summary>
    /// Fades widgets from alpha 0 to 1 in steps of 0.05. The step that would pass 1 is clamped to
    /// exactly 1, so after about 21 steps alpha reaches 1 and the next increment ends the loop.
    /// Each step waits WaitForSeconds(0.001), which resumes on a later frame, so the fade lasts
    /// roughly 21 frames.
    /// </summary>
    private IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList)
    {
        float addAlpha = 0.05f;
        float waitTIme = 0.001f;
        float alpha = 0;

        while (alpha <= 1)
        {
            alpha = 1 < alpha + addAlpha ? 1 : alpha;

            foreach (UIWidget widget in UIWidgetList)
            {
                widget.alpha = alpha;
            }
            yield return new WaitForSeconds(waitTIme);
            alpha += addAlpha;

        }
        yield return null;
    }

    /// <summary>
    /// Draws a resistance value as four pips, children "0" to "3", shown when the value is at least
    /// 1, 3, 5 and 7 respectively; a value of 4 shows the first two. All pips are first reset to
    /// the plain sprite and hidden, so repeated calls do not keep earlier state.
    /// </summary>
    private void setSkillCount(GameObject targetObj, int skillNum, int diffNum = 0)
    {
        GameObject one = targetObj.transform.FindChild("0").gameObject;
        GameObject third = targetObj.transform.FindChild("1").gameObject;
        GameObject fifth = targetObj.transform.FindChild("2").gameObject;
        GameObject seventh = targetObj.transform.FindChild("3").gameObject;

        UISprite oneSprite = one.GetComponent<UISprite>();
        UISprite thirdSprite = third.GetComponent<UISprite>();
        UISprite fifthSprite = fifth.GetComponent<UISprite>();
        UISprite seventhSprite = seventh.GetComponent<UISprite>();

        oneSprite.spriteName = "gauge_abnormal";
        thirdSprite.spriteName = "gauge_abnormal";
        fifthSprite.spriteName = "gauge_abnormal";
        seventhSprite.spriteName = "gauge_abnormal";

        one.SetActive(false);
        third.SetActive(false);
        fifth.SetActive(false);
        seventh.SetActive(false);

        if (skillNum >= 1)
        {
            one.SetActive(true);
        }
        if (skillNum >= 3)
        {
            third.SetActive(true);
        }
        if (skillNum >= 5)
        {
            fifth.SetActive(true);
        }
        if (skillNum >= 7)
        {
            seventh.SetActive(true);
        }

        // Highlighting happens only when skillNum is exactly 1, 3, 5 or 7. Starting from the top
        // visible pip, one more pip is marked for each threshold of 1, 3, 5 and 7 that diffNum
        // reaches. For example, skillNum 5 with diffNum 3 marks pips "2" and "1" and leaves "0"
        // plain, while skillNum 4 marks nothing whatever the difference.
        switch (skillNum)
        {
            case 1:
                if (diffNum >= 1)
                {
                    oneSprite.spriteName = "gauge_abnormal_after";
                }
                break;
            case 3:
                if (diffNum >= 1)
                {
                    thirdSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 3)
                {
                    oneSprite.spriteName = "gauge_abnormal_after";
                }
                break;
            case 5:
                if (diffNum >= 1)
                {
                    fifthSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 3)
                {
                    thirdSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 5)
                {
                    oneSprite.spriteName = "gauge_abnormal_after";
                }
                break;
            case 7:
                if (diffNum >= 1)
                {
                    seventhSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 3)
                {
                    fifthSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 5)
                {
                    thirdSprite.spriteName = "gauge_abnormal_after";
                }
                if (diffNum >= 7)
                {
                    oneSprite.spriteName = "gauge_abnormal_after";
                }
                break;
        }
    }

    /// <summary>
    /// Fills the material slots and decides whether evolution is allowed. Required gold is the sum
    /// of num times gold over all materials, so 3 of a 1000-gold material plus 2 of a 500-gold one
    /// gives 4000. Each of the first MaterialMax materials is compared with the user's holding. The
    /// button is enabled only if none of them is short, the evolved unitMstId is at least 1, the
    /// level requirement is met and the user has enough gold.
    /// </summary>
    void setEvolutionMaterial(UnitEvolutionDetailModel detail, UserDataModel user)
    {
        int index = 0;
        int gold = 0;
        bool isOK = true;
        UnitEvolutionMaterialDataModel[] materials = detail.unitData.unitMst.unitLostEvolutionMaterial;

        // Reset at the start so that a repeat call, such as from OnHelpCloseButtonClicked,
        // recomputes the material condition from scratch.
        this.isBaseOK = true;

        for (int i = 0, imax = materials.Length; i < imax; i++)
        {
            UnitEvolutionMaterialDataModel material = materials[i];
            gold += material.num * material.evolutionMaterialMst.gold;

            if (index < MaterialMax)
            {
                // The icon sprite name joins the attribute prefix and the rarity suffix, so
                // attribute 2 and rarity 4 give "water_2".
                this.SpriteMaterial[index].spriteName = getSpritePrefixByAttribute(material.evolutionMaterialMst.attribute) + getSpriteSuffixByRarity(material.evolutionMaterialMst.rarity);
                this.SpriteMaterial[index].gameObject.SetActive(true);
                GameObject transparent = this.SpriteMaterial[index].transform.FindChild("Transparent_Black").gameObject;
                int userHas = 0;
                // A material the user does not own at all yields null here and counts as zero
                // held.
                UnitEvolutionMaterialDataModel evolutionMaterial = detail.GetEvolutionMaterialById(material.evolutionMaterialMstId);
                if (evolutionMaterial != null)
                {
                    userHas = evolutionMaterial.num;
                }

                // On a shortfall the name turns red, the count shows held/needed such as "(2/5)",
                // both flags are cleared, and a dark overlay covers the icon with a vertical scale
                // that shrinks as more are held.
                if (material.num > userHas)
                {
                    this.LabelMaterial[index].text = string.Format("[ff0000]{0}[-]", material.evolutionMaterialMst.name);
                    Debug.Log(this.LabelMaterial);
                    this.LabelMaterialNum[index].text = string.Format("({0}/{1})", userHas, material.num);
                    isOK = false;

                    this.isBaseOK = false;


                    transparent.SetActive(true);
                    // Above five required, counts are grouped into bands with three overlay
                    // heights; 15 needed and 7 held gives 0.6, and 7 needed and 3 held also gives
                    // 0.6. Zero held, or a required count above 15, leaves the overlay's scale as
                    // it was.
                    if (5 < material.num)
                    {
                        if (material.num == userHas || material.num <= userHas)
                        {
                            transparent.transform.localScale = new Vector3(this.positionScale, 0.0f, this.positionScale);
                        }
                        else if (material.num == 15)
                        {
                            if (10 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.3f, this.positionScale);
                            }
                            else if (5 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                            }
                            else if (1 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.8f, this.positionScale);
                            }
                        }
                        else if (material.num == 12 || material.num == 13 || material.num == 14)
                        {
                            if (8 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.3f, this.positionScale);
                            }
                            else if (4 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                            }
                            else if (1 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.8f, this.positionScale);
                            }
                        }
                        else if (material.num == 9 || material.num == 10 || material.num == 11)
                        {
                            if (6 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.3f, this.positionScale);
                            }
                            else if (3 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                            }
                            else if (1 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.8f, this.positionScale);
                            }
                        }
                        else if (material.num == 6 || material.num == 7 || material.num == 8)
                        {
                            if (4 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.3f, this.positionScale);
                            }
                            else if (2 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                            }
                            else if (1 <= userHas)
                            {
                                transparent.transform.localScale = new Vector3(this.positionScale, 0.8f, this.positionScale);
                            }
                        }
                    }
                    else
                    {
                        // Up to five required, the height is set for each exact holding and is
                        // close to 1 minus held/needed; 4 needed and 1 held gives 0.75. Zero held,
                        // or one required, leaves the scale unchanged.
                        switch (material.num)
                        {
                            case 5:
                                if (userHas == 4)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.2f, this.positionScale);
                                }
                                else if (userHas == 3)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.4f, this.positionScale);
                                }
                                else if (userHas == 2)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                                }
                                else if (userHas == 1)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.8f, this.positionScale);
                                }
                                break;
                            case 4:
                                if (userHas == 3)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.25f, this.positionScale);
                                }
                                else if (userHas == 2)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.5f, this.positionScale);
                                }
                                else if (userHas == 1)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.75f, this.positionScale);
                                }
                                break;
                            case 3:
                                if (userHas == 2)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.3f, this.positionScale);
                                }
                                else if (userHas == 1)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.6f, this.positionScale);
                                }
                                break;
                            case 2:
                                if (userHas == 1)
                                {
                                    transparent.transform.localScale = new Vector3(this.positionScale, 0.5f, this.positionScale);
                                }
                                break;
                        }
                    }

                }
                else
                {
                    // With enough held, the name is shown in dark text, the icon is untinted, and
                    // the count shows needed/needed rather than the actual holding, so 7 held of 5
                    // shows "(5/5)". This branch does not touch the overlay.
                    this.LabelMaterial[index].text = string.Format("[3c0000]{0}[-]", material.evolutionMaterialMst.name);
                    this.SpriteMaterial[index].color = Color.white;
                    int consume = material.num;
                    this.LabelMaterialNum[index].text = string.Format("({0}/{1})", consume, material.num);
                }
            }

            // index counts every material, so after the loop it also tells how many slots were
            // filled.
            index++;
        }
        // Hides unused slots; with five or more materials this loop does nothing.
        for (; index < MaterialMax; index++)
        {
            this.SpriteMaterial[index].gameObject.SetActive(false);
        }

        LabelConsumeGold.text = gold.ToString();
        // Kept for OnEvolutionFinish, which deducts it from the cached user data.
        this.requiredGold = gold;

        // An evolved unitMstId below 1 means there is no evolution target, so the button stays
        // disabled.
        if (detail.unitDataAfterEvolution.unitMstId < 1)
        {
            isOK = false;
        }

        if (detail.unitData.unitMst.evolutionableLevel > detail.unitData.unitLevel)
        {
            isOK = false;
        }

        if (user.virtualMoney < gold)
        {
            this.LabelGold.text = string.Format("[ff0000]{0}[-]", user.virtualMoney.ToString());
            isOK = false;
            this.isGoldOK = false;
        }

        if (isOK)
        {
            EvolutionButton.collider.enabled = true;
            EvolutionButton.GetComponentInChildren<UISprite>().color = Color.white;
        }
        else
        {
            // Besides disabling and tinting the button, this removes its click binding.
            UnregistUIButton(this.EvolutionButton);
            EvolutionButton.collider.enabled = false;
            EvolutionButton.GetComponentInChildren<UISprite>().color = this.DisableColor;
            EvolutionButton.transform.FindChild("Background/Label").GetComponent<UIGradientLabel>().color = this.DisableColor;
        }
    }

    /// <summary>
    /// Attributes 1 to 5 map to sprite prefixes; any other value gives an empty prefix.
    /// </summary>
    private string getSpritePrefixByAttribute(int attr)
    {
        switch (attr)
        {
            case 1: return "fire_";
            case 2: return "water_";
            case 3: return "wind_";
            case 4: return "bright_";
            case 5: return "dark_";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Maps attributes 1 to 10 to the single-character label shown in LabelAttribute; any other
    /// value gives an empty string.
    /// </summary>
    private string setEvolutionAttribute(int attr)
    {
        string attributeString = string.Empty;

        switch (attr)
        {
            case 1: attributeString = "火"; break;
            case 2: attributeString = "水"; break;
            case 3: attributeString = "風"; break;
            case 4: attributeString = "光"; break;
            case 5: attributeString = "闇"; break;
            case 6: attributeString = "焔"; break;
            
            case 7: attributeString = "零"; break;
            case 8: attributeString = "嵐"; break;
            case 9: attributeString = "天"; break;
            case 10: attributeString = "獄"; break;
        }

        return attributeString;
    } 

    /// <summary>
    /// Rarities 3 to 7 become the suffixes "1" to "5"; any other rarity gives an empty suffix.
    /// </summary>
    private string getSpriteSuffixByRarity(int rarity)
    {
        switch (rarity)
        {
            case 3: return "1";
            case 4: return "2";
            case 5: return "3";
            case 6: return "4";
            case 7: return "5";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// On success it stores the new detail data, and a PartyCostOverModel flagged when
    /// partyCostOver is 1 that holds the before and after deck costs. It also drops the cached unit
    /// list and party data. On failure it logs the server status, restores touch input and rebuilds
    /// the page by calling OnEnable, which also recomputes the button state.
    /// </summary>
    private void OnReceiveUnitEvolutionDetailInfo(UnitEvolutionDetailRes res)
    {
        if (res.header.IsSuccess())
        {
            DataBase.Instance.SetModel<UnitEvolutionDetailModel>(res.evolution);
            PartyCostOverModel partyCostModel = ScriptableObject.CreateInstance<PartyCostOverModel>();
            partyCostModel.isPartyCostOver = res.evolution.partyCostOver == 1 ? true : false;
            partyCostModel.beforeCost = res.evolution.unitData.unitMst.deckCost;
            partyCostModel.afterCost = res.evolution.unitDataAfterEvolution.unitMst.deckCost;
            DataBase.Instance.SetModel<PartyCostOverModel>(partyCostModel);

            if(DataBase.Instance.GetModel<UnitListModel>() != null)
            {
                DataBase.Instance.DeleteModel<UnitListModel>();
            }

            DataBase.Instance.SetModel<PartyModel[]>(null);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            OnEnable();
        }
    }

    /// <summary>
    /// Builds a selection model that holds both the evolved and the previous unit data, then moves
    /// to the evolution effect page with a normal load. The user's cached gold is reduced by
    /// requiredGold whether or not a selection model exists.
    /// </summary>
    void OnEvolutionFinish()
    {
        UnitSelectedModel model = DataBase.Instance.GetModel<UnitSelectedModel>();
        UnitEvolutionDetailModel detailModel = DataBase.Instance.GetModel<UnitEvolutionDetailModel>();

        if (model != null)
        {
            UnitSelectedModel newModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
            newModel.unit = model.unit;
            newModel.dotUnit = dotUnit;
            newModel.unitModel = detailModel.unitDataAfterEvolution;
            newModel.unitModelBeforeEvo = detailModel.unitData;
            DataBase.Instance.SetModel<UnitSelectedModel>(newModel);

            PageSwitchManager.Instance.SwitchPage("evolution_effect_page",
                PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal,
                new EvolutionEffectPagePretask());
        }

        UserDataModel user = DataBase.Instance.GetModel<UserDataModel>();
        if (user != null)
        {
            user.virtualMoney -= requiredGold;
        }
    }

    /// <summary>
    /// Clears UnitTrans and adds a fresh UnitBase instance for the given unit, not in sale mode,
    /// with its collider disabled so it cannot be tapped. Destroy takes effect at the end of the
    /// frame, so the old children still exist for the rest of this call.
    /// </summary>
    public GameObject CreateThumbnail(UnitSimpleModel unitModel)
    {
        foreach (Transform child in this.UnitTrans)
        {
            Destroy(child.gameObject);
        }
        GameObject instance = GameObjectUtility.AddChild(UnitTrans.gameObject, UnitBase);
        GameObjectUtility.Reset(instance);
        instance.collider.enabled = false;
        UnitBaseController unit = instance.GetComponent<UnitBaseController>();
        unit.UnitModel = unitModel;
        unit.isInSale = false;
        unit.Init();
        return instance;
    }
    /// <summary>
    /// Hides all six condition indicators. OnEnable calls this first so that re-entering the page
    /// does not leave an indicator from an earlier state active.
    /// </summary>
    private void setRequireLabelSpriteOff()
    {
        this.EvolutionConditions.LvOK.SetActive(false);
        this.EvolutionConditions.LvNO.SetActive(false);
        this.EvolutionConditions.BaseOK.SetActive(false);
        this.EvolutionConditions.BaseNO.SetActive(false);
        this.EvolutionConditions.GoldOK.SetActive(false);
        this.EvolutionConditions.GoldNO.SetActive(false);
    }

    /// <summary>
    /// Shows the first rarity entries, so rarity 4 with six stars shows stars 0 to 3. A rarity
    /// above the array length shows all stars, and zero or less hides them all.
    /// </summary>
    private void setRareStar(int rarity, GameObject[] stars)
    {
        for (int i = 0, imax = stars.Length; i < imax; i++)
        {
            if (i < rarity)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shifts the depth of every widget under UnitTrans, including any widgets in the character
    /// model. Callers pair +100 with -100.
    /// </summary>
    public void ChangeUnitObjectDepth(int addDepth)
    {
        UIWidget[] UIWidgetList = UnitTrans.GetComponentsInChildren<UIWidget>();

        foreach (UIWidget widget in UIWidgetList)
        {
            widget.depth += addDepth;
        }
    }

    /// <summary>
    /// Opens help automatically when the evolution help tutorial check is true.
    /// </summary>
    private void StartTutorialWhenIsNeeded()
    {
        if (TutorialManager.IsFirstEvolutionHelp())
        {
            OnHelpButtonClicked();
        }
    }

    /// <summary>
    /// Sets the NGUI camera's culling mask to LAYER_NONE so that camera draws nothing, then loads
    /// the event quest top page with a clean load.
    /// </summary>
    private void OnEventQuestClicked()
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
        }

        PageSwitchManager.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
    }
}
