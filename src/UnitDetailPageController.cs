/*
 * Drives the unit detail screen. On enable it reads the navigation history and shared models from
 * the DataBase singleton and picks one of four page settings: default, collection book, summon
 * result or evolution. It then lays out the panels for that mode and calls one Init overload,
 * which fills labels, rarity stars, resistance gauges, skill texts, the full-size image and a
 * spawned character model. Buttons are wired by handler name through RegistUIButton. Most handlers
 * set the NGUI camera's event mask to the "none" layer, both to block input while a popup or page
 * switch is running and as a guard against a second tap. The summon path also drives a reveal
 * overlay, a limit-break popup and per-unit view counters kept in SummonResultModel, and the sale
 * flow sends a sell request and then reloads the owned unit list.
 */
#region using

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#endregion



/// <summary>
/// Page controller built on UIControllerBase, which supplies RegistUIButton and UnregistUIButton.
/// Most serialized fields below are scene references that the handlers and the Init overloads show,
/// hide or fill; none of them is null-checked outside registerButtons, so the scene must wire them.
/// </summary>
public class UnitDetailPageController : UIControllerBase
{
    #region Unity serialize field

    /// <summary>
    /// Values for the static PageSettings field. OnEnable chooses one of them, and OnEnable, Init
    /// and OnReturnButtonClicked branch on it. EVOLUTION_SETTINGS gets the same layout as
    /// DEFAULT_SETTINGS because the layout switch only names the summon and book cases.
    /// </summary>
    public const int DEFAULT_SETTINGS = 0;
    public const int BOOK_SETTINGS = 1;
    public const int SUMMON_SETTINGS = 2;
    public const int EVOLUTION_SETTINGS = 3;
    private const bool ANIME_ON = true;
    private const bool ANIME_OFF = false;
    /// <summary>
    /// Its UICamera.eventReceiverMask is the page's input gate. Handlers compare it with 1 &lt;&lt;
    /// Config.LAYER_NONE to ignore taps while a transition or popup is pending, and restore 1
    /// &lt;&lt; Config.LAYER_DEFAULT when control returns to the page.
    /// </summary>
    public GameObject NGUICamera;
    /// <summary>
    /// Its camera depth is set to -1 when the skill window opens and back to 1 when it closes, so
    /// the skill window is not drawn over by this camera's view.
    /// </summary>
    public GameObject UnitCamera;
	public GameObject ReturnButton;
    public GameObject SaleButton;
    public GameObject AfterEvoButton;
    public GameObject SkillButton;
    public GameObject UltraSkillButton;
    /// <summary>
    /// Optional. When it is not assigned, the skill button handler reopens input instead of showing
    /// a window.
    /// </summary>
    public GameObject SkillWindow;
    public GameObject PopupReturnButton;
    public GameObject MaterialButton;
	public GameObject FullScreenButton;
    public GameObject UnitTopButton;
    public GameObject BasicInfo;
    public GameObject SkillInfo;
    public GameObject MaterialInfo;
    public GameObject Profile;
    /// <summary>
    /// OnEnable resets its local x offset to 0 on every enable, keeping only the y.
    /// </summary>
    public GameObject Grid;
    public UILabel LabelName;
    /// <summary>
    /// Shows "level/max level". The max is the default max level plus addLevel for each limit-break
    /// level, or a fixed level of 1 for collection and fresh summon entries.
    /// </summary>
    public UILabel LabelLv;
    public UILabel LabelHp;
    public UILabel LabelCost;
	public UILabel LabelAtk;
	public UILabel LabelAtkName;
    public UILabel LabelDef;
    public UILabel LabelType;
    public UILabel LabelAttribute;
    /// <summary>
    /// These three show growth bonuses. For an owned unit each is the UnitUnionMstModel growth
    /// value times the matching extend level; collection entries show "0".
    /// </summary>
    public UILabel LabelExtendAtk;
    public UILabel LabelExtendDef;
    public UILabel LabelExtendHp;
    /// <summary>
    /// These three show how much the equipped materia changes HP, attack and defense. Init() resets
    /// them to "0" first, so only the owned-unit path leaves nonzero values.
    /// </summary>
    public UILabel LabelAttackCostNum;
    public UILabel LabelDefenseCostNum;
    public UILabel LabelHpCostNum;
    /// <summary>
    /// The level labels are filled with NGUI colour markup such as "[4f2b10]{0}[-]". They are
    /// disabled in collection mode, where no owned level exists.
    /// </summary>
    public UILabel LabelSuperSkillName;
    public UILabel LabelSuperSkillLevel;
    public UILabel LabelEsotericSkillName;
    public UILabel LabelEsotericSkillLevel;
    public UILabel LabelSuperSkillLevel2;
    public UILabel LabelEsotericSkillLevel2;
    public UILabel LabelLeaderSkillName;
    public UILabel LabelLeaderSkillExplain;

    public UILabel LabelUnitSkill1Name;
    public UILabel LabelUnitSkill1Explain;

    public UILabel LabelUnitSkill2Name;
    public UILabel LabelUnitSkill2Explain;

    public UIGradientLabel SaleLabel;
    public UIGradientLabel AfterEvoButtonLabel;
    public UIGradientLabel ReturnButtonLabel;
    public UILabel LabelMateria;
    public UILabel LabelMateriaEffect;
    public UILabel LabelFlavor;
    public UILabel LabelStory1;
    public UILabel LabelStory2;
    public UILabel MateriaName;
    public UILabel MateriaDetail;
    public UITexture MateriaImgTexture;
    public UISprite SpriteType;
    public UISprite SpriteAttr;
    /// <summary>
    /// Enabled only by setAttribute for attribute codes 6 to 10, the "hi_" sprite set, and disabled
    /// for codes 1 to 5.
    /// </summary>
    public GameObject ShineAnime;
    /// <summary>
    /// Holds four children named Sprite_evolution_0 to Sprite_evolution_3, which
    /// Init(CollectionDetailModel) uses as awakening-stage pips. Clicks on it open the evolution
    /// selection page, but OnEnable turns its collider off in summon and book modes.
    /// </summary>
    public UISprite SpriteEvolution;
    public UISprite SpriteStory1;
    public UISprite SpriteStory2;
    /// <summary>
    /// setRareStar shows star i when i is less than the rarity, and switches every star between two
    /// sprite names depending on the awakening flag.
    /// </summary>
    public GameObject[] RareStar;
    /// <summary>
    /// setLimitBreak shows the first N entries for limit-break level N. Owned units clamp N to 0..4
    /// first.
    /// </summary>
    public GameObject[] LimitBreak;
    /// <summary>
    /// setEvolutionBreak shows the first N entries for evolution level N.
    /// </summary>
    public GameObject[] EvolutionBreak;
    /// <summary>
    /// Each of these six gauges holds children named "0" to "3", which setSkillCount turns on and
    /// restyles. The inline comments at the call sites name which status resistance each one shows.
    /// </summary>
    public GameObject Skill1;
    public GameObject Skill2;
    public GameObject Skill3;
    public GameObject Skill4;
    public GameObject Skill5;
    public GameObject Skill6;
    /// <summary>
    /// Its game object is deactivated by the first-unit-detail tutorial branch before the tutorial
    /// page opens on top.
    /// </summary>
    public UIPanel PanelPopup;
    public UILabel PopupLabelSkill;
    public UILabel PopupLabelSkillLevel;
    public UILabel PopupLabelSkillStatement;
    public UILabel PopupLabelUltraSkill;
    public UILabel PopupLabelUltraSkillStatement;
    /// <summary>
    /// Limit-break result popup, filled by Init(UnitMstModel) when a summoned unit was merged as a
    /// limit break, and closed by OnPopupLimitBreakOkButtonClicked.
    /// </summary>
    public GameObject PopupLimitbreak;
    public GameObject PopupLimitBreakUnitBase;
    public UILabel PopupLimitBreakLimitBreakLevel;
    public UILabel PopupLimitBreakMaxLevel;
	public UILabel PopupLimitBreakAttackName;
    public UILabel PopupLimitBreakAttack;
    public UILabel PopupLimitBreakDefence;
    public UILabel PopupLimitBreakHp;
    public UILabel PopupLimitBreakGp;
    public UILabel PopupLimitBreakGold;
    public UILabel PopupLimitBreakMedal;
    public GameObject PopupLimitBreakOkButton;
    /// <summary>
    /// Sale result popup; OnPopupSellOkButtonClicked hides it and reopens page input.
    /// </summary>
    public GameObject PopupSell;
    public GameObject PopupSellUnitBase;
    public UILabel PopupSellUnitName;
    public UILabel PopupSellGp;
    public UILabel PopupSellGold;
    public UILabel PopupSellMedal;
    public GameObject PopupSellOkButton;
    /// <summary>
    /// Tapping this panel opens either the move-to-materia prompt or the cannot-limit-break
    /// warning. It is registered only when TutorialManager.CanOpenMaterial() is true, and its
    /// collider is off in summon and book modes.
    /// </summary>
    public GameObject LimitBreakPanel;

    public GameObject PopupMoveToMateria;
    public GameObject PopupMoveToMateriaOkButton;
    public GameObject PopupMoveToMateriaCancelButton;

    /// <summary>
    /// Container that receives the comparison cells built by GenerateCell after an evolution.
    /// initEvolutionStatusPopup empties it and hides it again.
    /// </summary>
    public GameObject EvolutionStatusPopup;
    public GameObject EvolutionStatusReturnButton;
    public UILabel LabelEvolutionStatusAttackHealTitle;
    /// <summary>
    /// Template cells that GenerateCell clones. GenerateCell identifies Cell5 and Cell1 by the
    /// template names "cell_5" and "cell_1", so renaming them in the scene changes behaviour.
    /// </summary>
    public GameObject Cell1;
    public GameObject Cell2;
    public GameObject Cell3;
    public GameObject Cell4;
    public GameObject Cell5;
    /// <summary>
    /// Resistance gauges inside the evolution comparison popup. They use the same child layout ("0"
    /// to "3") as Skill1 to Skill6.
    /// </summary>
    public GameObject EvolutionStatusSkill1;
    public GameObject EvolutionStatusSkill2;
    public GameObject EvolutionStatusSkill3;
    public GameObject EvolutionStatusSkill4;
    public GameObject EvolutionStatusSkill5;
    public GameObject EvolutionStatusSkill6;
    public GameObject ShineAnime1;
    public GameObject ShineAnime2;

    /// <summary>
    /// Shown by ShowCostOverWindow when an awakening pushed the unit's cost over the party limit.
    /// </summary>
    public GameObject PopupCostOver;
    public UILabel CostOverLabel;
    public GameObject CostOverReturnButton;

	/// <summary>
	/// Hidden while a full-screen popup is up and shown again when it closes; nearly every popup
	/// open/close pair toggles it.
	/// </summary>
	public GameObject SpriteDotBg;

	/// <summary>
	/// TextureUnit shows the full-size unit picture. TransUnit is the parent for the spawned
	/// character model, and its old children are destroyed before each new model is created.
	/// </summary>
	public UITexture TextureUnit;
	public Transform TransUnit;

	/// <summary>
	/// Awakening stage shown in collection mode, from 0 (base form) to 4. OnEnable resets it to 0,
	/// OnAfterEvoButtonClicked advances it, and Init(CollectionDetailModel) reads it.
	/// </summary>
	int EvolutionLevelStatus = 0;
    /// <summary>
    /// Holds a UISlider whose value, 0 to 1, is the fraction of experience earned toward the next
    /// level.
    /// </summary>
    public GameObject ExpProgressBar;
    public UILabel NeedExpNum;

	/// <summary>
	/// When a unit story is open, its button's object name is overwritten with that quest's id,
	/// which OnStoryButtonClicked reads back.
	/// </summary>
	public GameObject StoryButton1;
	public GameObject StoryButton2;

	/// <summary>
	/// Static flag set from the story dialogue response: true when there are lines to play, false
	/// when the list was empty.
	/// </summary>
	public static bool IsShowUnitStoryConversation = false;

	/// <summary>
	/// Warning popup shown instead of the materia prompt when the selected unit has majorCharacter
	/// == 1.
	/// </summary>
	public GameObject PopupWarnCanNotLimitBreak;

	public GameObject PopupWarnCanNotLimitBreakBackButtion;
	#endregion

    #region UI Event handling
    /// <summary>
    /// Wires each button to a handler by name with a 0.5 value. During the first-evolution and
    /// first-normal-summon tutorial states only the two popup return buttons are wired, which
    /// leaves the page's other buttons without handlers.
    /// </summary>
    private void registerButtons() {

        // All three tutorial checks share one branch; any of them limits the wiring to the
        // evolution status and cost-over return buttons.
        if (TutorialManager.IsFirstEvolution ()
            || TutorialManager.IsFirstEvolutionEnd()
            || TutorialManager.IsFirstNormalSummon()
        ) {
	        if (EvolutionStatusReturnButton != null) {
                RegistUIButton(
                    EvolutionStatusReturnButton,
                    "OnEvolutionStatusReturnButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
	        if (CostOverReturnButton != null) {
                RegistUIButton(
                    CostOverReturnButton,
                    "OnCostOverReturnClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                    );
            }
        } else {

            // Outside the tutorial, every button that is assigned in the scene is wired; each null
            // check lets a scene leave a button out.
            if (ReturnButton != null) {
                RegistUIButton(
                    ReturnButton,
                    "OnReturnButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (SaleButton != null) {
                RegistUIButton(
                    SaleButton,
                    "OnSaleButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (AfterEvoButton != null)
            {
                RegistUIButton(
                    AfterEvoButton,
                    "OnAfterEvoButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            // This registration, like the one for the warning popup's back button, passes an extra
            // "close01" argument that the other buttons do not.
            if (PopupReturnButton != null)
            {
                RegistUIButton(
                    PopupReturnButton,
                    "OnPopupReturnButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f, 
                    "close01"
                );
            }
            if (MaterialButton != null)
            {
                RegistUIButton(
                    MaterialButton,
                    "OnMaterialButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (SkillButton != null)
            {
                RegistUIButton(
                    SkillButton,
                    "OnSkillButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            // The ultra skill button is routed to the same handler as the skill button, so both
            // open the single skill window.
            if (UltraSkillButton != null)
            {
                RegistUIButton(
                    UltraSkillButton,
                    "OnSkillButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (UnitTopButton != null)
            {
                RegistUIButton(
                    UnitTopButton,
                    "OnUnitTopButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (PopupLimitBreakOkButton != null)
            {
                RegistUIButton(
                    PopupLimitBreakOkButton,
                    "OnPopupLimitBreakOkButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (PopupSellOkButton != null)
            {
                RegistUIButton(
                    PopupSellOkButton,
                    "OnPopupSellOkButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
			if (FullScreenButton != null)
			{
				RegistUIButton(
					FullScreenButton,
					"OnFullScreenButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f
				);
			}
            // The panel gets a handler only once the tutorial allows material access; before that,
            // tapping it does nothing.
            if (LimitBreakPanel != null && TutorialManager.CanOpenMaterial())
            {
                RegistUIButton(
                    LimitBreakPanel,
                    "OnLimitBreakPanelClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (PopupMoveToMateriaOkButton != null)
            {
                RegistUIButton(
                    PopupMoveToMateriaOkButton,
                    "OnPopupMoveToMateriaOkButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            if (PopupMoveToMateriaCancelButton != null)
            {
                RegistUIButton(
                    PopupMoveToMateriaCancelButton,
                    "OnPopupMoveToMateriaCancelButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
            // Registered in both branches, so the cost-over popup can always be closed.
            if (CostOverReturnButton != null)
            {
                RegistUIButton(
                    CostOverReturnButton,
                    "OnCostOverReturnClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                    );
            }

			if(PopupWarnCanNotLimitBreakBackButtion != null)
			{
				RegistUIButton(PopupWarnCanNotLimitBreakBackButtion
				               ,"OnPopupWarnCanNotLimitBreakBackButtionClicked"
				               ,UIButtonMessage.Trigger.OnClick
				               ,0.5f
				               , "close01");

			}

            if (EvolutionStatusReturnButton != null)
            {
                RegistUIButton(
                    EvolutionStatusReturnButton,
                    "OnEvolutionStatusReturnButtonClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }

            // The handler is attached to the sprite's game object because RegistUIButton takes a
            // GameObject.
            if (SpriteEvolution != null)
            {
                RegistUIButton(
                    SpriteEvolution.gameObject,
                    "OnSpriteEvolutionClicked",
                    UIButtonMessage.Trigger.OnClick,
                    0.5f
                );
            }
        }
    }
    #endregion

    #region MonoBehaviour handling
	/// <summary>
	/// Static, so it keeps its value between page loads. OnEnable leaves it unchanged when the page
	/// is re-entered from the image page or the conversation page, which lets those round trips
	/// restore the previous mode.
	/// </summary>
	public static int PageSettings;
	
	/// <summary>
	/// When true, OnEnable forces SUMMON_SETTINGS regardless of where the page was opened from.
	/// </summary>
	public static bool IsSendSummon;

    /// <summary>
    /// Root of the summon reveal overlay. Init(UnitMstModel) fills and shows it, and the
    /// OnRichAnimBackgdClicked* handlers move through its steps and hide it.
    /// </summary>
    public GameObject RichAnimRoot;
    public UILabel RichAnimLabelName;
    /// <summary>
    /// Init(UnitMstModel) enables the first "rarity" stars. It shows background rarity - 1, or
    /// index 4 for rarities above 5, so the background array needs at least five entries.
    /// </summary>
    public GameObject[] RichAnimStarts;
    public GameObject[] RichAnimRarityBgs;
    public UISprite RichAnimSpriteIcon;
    public GameObject RichAnimStatus;
    public UILabel RichAnimLabelLv;
    public UILabel RichAnimLabelStamina;
    public UILabel RichAnimLabelCost;
    public UILabel RichAnimLabelAttackName;
    public UILabel RichAnimLabelAttack;
    public UILabel RIchAnimLabelDeffense;
    public GameObject RichAnimExplain;
    public UILabel RichAnimLabelExplain;
    public UITexture RichAnimCharImg;
    public GameObject RichAnimHeadlineNewStory;
    public GameObject RichAnimHeadlineNewUnit;
    public GameObject RichAnimBackgd;
    /// <summary>
    /// Set when the summoned unit came back as a limit break and reset on every enable. The
    /// closed-overlay handler reads it to decide whether to reopen the limit-break popup.
    /// </summary>
    private bool SummonResultIsLimitBreak;
    /// <summary>
    /// Remembers which popup Init(UnitMstModel) showed, so the closed-overlay handler can show it
    /// again.
    /// </summary>
    private GameObject PopupObject;
    /// <summary>
    /// Scrolled back to its start by ResetPosition at the end of each Init, so a newly shown unit
    /// opens at the top.
    /// </summary>
    public UIDraggablePanel PanelDetail;
    
    /// <summary>
    /// Runs each time the page object is enabled. It picks the page mode, rewrites the history,
    /// sets the layout for that mode and then fills the data through Init(). The mode must be
    /// decided before the layout switch and before Init, because both read PageSettings.
    /// </summary>
    private void OnEnable()
    {
        // Reactivates the UI camera object, which other page states may have turned off, before
        // its UICamera component is used below.
        NGUICamera.gameObject.SetActive(true);
        SummonResultIsLimitBreak = false;
        
        // Buttons are registered before input is opened, so no tap arrives on an unwired button.
        registerButtons();
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        SetAtlasTexture();

        // The top of the history stack is the page that opened this one. It is peeked, not popped,
        // and then pushed again below.
        string sender = PageRoot.PeekHistory();

        // This model carries the selection. A non-null collectionModel means the unit came from
        // the collection book.
        UnitSelectedModel mo_ = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        
        // The summon flag wins over every sender check, so a summon result always gets the summon
        // layout.
        if( IsSendSummon ) {

            PageSettings = SUMMON_SETTINGS;

        } else {
            
            // Checks are substring matches: any sender containing "menu" means book mode, and
            // "evolution_effect_page" means evolution mode. The image_page and conversation_page
            // branches are empty on purpose, so the static mode from the previous visit is kept.
            if (sender != null && sender.Contains("menu")) {
                PageSettings = BOOK_SETTINGS;
            } else if (sender != null && sender.Contains("image_page")) {
            } else if (sender != null && sender.Contains("conversation_page")) {
            } else if (sender != null && sender.Contains("evolution_effect_page")) {
                PageSettings = EVOLUTION_SETTINGS;
            } else {
                PageSettings = DEFAULT_SETTINGS;
            } 

            // A collection model overrides the sender choice. For example, a sender of
            // "unit_top_page" with collectionModel set still ends in BOOK_SETTINGS.
            if( 
                mo_ != null 
            &&  mo_.collectionModel != null 
            ) {
                PageSettings = BOOK_SETTINGS;
            }
        }
        

        // Pushes a second copy of the sender, except for effect pages. OnReturnButtonClicked later
        // pops twice, removing both this copy and the original entry.
        if (sender != null && sender.Contains("_effect") == false ) {
            PageRoot.PushHistory (sender);
        }

        // Each visit starts at the base form; only OnAfterEvoButtonClicked moves it forward.
        EvolutionLevelStatus = 0;

        // Layout per mode. Summon and book hide the materia block and raise Profile to y -685,
        // while the default layout (also used in evolution mode) shows materia and places Profile
        // at -855. Only the default layout enables the evolution sprite and limit-break panel
        // colliders.
        switch (PageSettings)
        {
            case SUMMON_SETTINGS:
                MaterialInfo.SetActive(false);
                Profile.transform.localPosition = new Vector3(Profile.transform.localPosition.x, -685F, 0F);
                SaleButton.SetActive(true);
                AfterEvoButton.SetActive(false);
                ReturnButton.SetActive(true);
                UnitTopButton.SetActive(false);
                SpriteEvolution.GetComponent<BoxCollider>().enabled = false;
                LimitBreakPanel.GetComponent<BoxCollider>().enabled = false;
                break;
            case BOOK_SETTINGS:
                MaterialInfo.SetActive(false);
                Profile.transform.localPosition = new Vector3(Profile.transform.localPosition.x, -685F, 0F);
                SaleButton.SetActive(false);
                AfterEvoButton.SetActive(true);
                // In book mode the limit-break panel also loses its handler, in addition to having
                // its collider disabled below.
                UnregistUIButton(LimitBreakPanel);
                ReturnButton.SetActive(true);
                UnitTopButton.SetActive(false);
                SpriteEvolution.GetComponent<BoxCollider>().enabled = false;
                LimitBreakPanel.GetComponent<BoxCollider>().enabled = false;
                break;
            default:
                MaterialInfo.SetActive(true);
                Profile.transform.localPosition = new Vector3(Profile.transform.localPosition.x, -855F, 0F);
                SaleButton.SetActive(true);
                AfterEvoButton.SetActive(false);
                UnitTopButton.SetActive(false);
                ReturnButton.SetActive(true);
                SpriteEvolution.GetComponent<BoxCollider>().enabled = true; 
                LimitBreakPanel.GetComponent<BoxCollider>().enabled = true; 
                break;
        }

        Grid.transform.localPosition = new Vector3(Grid.transform.localPosition.x, 0, 0);

        // Fills the data. It runs after the layout because Init may disable the sale button that
        // was just activated.
        Init();
    }


    /// <summary>
    /// Plays a BGM clip looked up by name in the "bgm" asset bundle list. An empty name or a clip
    /// that is not found does nothing.
    /// </summary>
    private void PlayBGM(string bgm){
        if (string.IsNullOrEmpty(bgm) == false){
            AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgm);
            if (clip != null){
                Singleton<SoundManager>.Instance.PlayBGM(clip, true, true);
            }
        }
    }
	
	/// <summary>
	/// Moves tutorial flows forward from this page. It is called at the end of each Init and again
	/// when the evolution popup or limit-break popup closes, because the early return below defers
	/// it while the comparison popup is open.
	/// </summary>
	private void StartTutorialWhenIsNeeded() 
    {
	    if (EvolutionStatusPopup.activeSelf) {
	        return;
	    }

	    // In the evolution tutorial with ppt_id below 282, input is blocked and the cost-over
	    // popup is closed. After 1.5 seconds the tutorial status is sent to the server, and once
	    // the connection finishes the tutorial conversation page is opened on top.
	    if ((TutorialManager.IsFirstEvolution () || TutorialManager.IsFirstEvolutionEnd()) && TutorialManager.ppt_id < 282) {
                      
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
                // Closes the cost-over popup. The close handler does not reopen input while
                // IsFirstEvolutionEnd is true, so the block set just above stays in place.
                this.OnCostOverReturnClicked();
                Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.5f, delegate()
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.FirstEvolutionEnd,
                        delegate (APIRequestBase api) {
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(
                                api,
                                delegate {
                                    // Reset just before the conversation page opens, inside the
                                    // connection's completion callback.
                                    TutorialManager.showingPpt = -1;
                                    Singleton<PageSwitchManager>.Instance.SwitchPage(
                                        "conversation_page",
                                        PageSwitchManager.Effect.None,
                                        PageSwitchManager.LoadType.Additional,
                                        new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEvolutionEnd),
                                        null);
                                },
                                PageSwitchManager.Effect.None);
                        }
                    );
                });
	    } else if (TutorialManager.IsFirstNormalSummon()) {
            // First normal summon: input stays blocked during the 1.5-second delay. The tutorial
            // position is then set to the fixed values 172 and 211, and the summon-end
            // conversation is opened on top of this page.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(
                1.5f,
                delegate() {

                    TutorialManager.order = 172;
                    TutorialManager.ppt_id = 211;
                    Singleton<PageSwitchManager>.Instance.SwitchPage(
                        "conversation_page", 
                        PageSwitchManager.Effect.None,
                        PageSwitchManager.LoadType.Additional,
                        new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstNormalSummonEnd),
                        null);
                }
            );
	    } else if (TutorialManager.IsFirstUnitDetail()) {
            // First visit to the unit detail page: input is blocked, the skill popup panel is
            // hidden, and the tutorial page is loaded on top.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
            PanelPopup.gameObject.SetActive(false);
            Singleton<PageSwitchManager>.Instance.SwitchPage(
                "tutorial_unit_detail_basic_page", 
                PageSwitchManager.Effect.None,
                PageSwitchManager.LoadType.Additional,
                new TutorialCommonPretask("first_unit"),
                null);
        }

        // Runs after any tutorial branch and overrides OnEnable's layout. It hides the materia
        // block and moves Profile to the compact y of -685 until the tutorial allows material
        // access.
        if (TutorialManager.CanOpenMaterial() == false)
        {
            MaterialInfo.SetActive(false);
            Profile.transform.localPosition = new Vector3(Profile.transform.localPosition.x, -685F, 0F);
        }
    }
    #endregion

    #region UI functions	
    /// <summary>
    /// Leaves the page. The summon mode uses the returnTo target stored in
    /// UnitDetailPageParamModel; every other mode maps the history entry to a destination page.
    /// </summary>
    public void OnReturnButtonClicked(){
		// Runs before the input guard, so image_page entries left on the history top are removed
		// even when the tap is then ignored.
		FixPageRootStack();
        // A mask already set to the none layer means a transition is under way, so repeated taps
        // are dropped; the next line sets that mask itself.
        if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
            return;
        }
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;


		if (PageSettings == SUMMON_SETTINGS) {
            UnitDetailPageParamModel model = Singleton<DataBase>.Instance.GetModel<UnitDetailPageParamModel>();
            
            // The Unity object's bool conversion is false for null. A default model is created and
            // stored so the switch below has a value to read.
            if( !model ) {
                model = ScriptableObject.CreateInstance<UnitDetailPageParamModel>();
                Singleton<DataBase>.Instance.SetModel<UnitDetailPageParamModel>(model);
            }
			
			// Only the summon top and unit top targets switch pages; any other returnTo value
			// switches nothing.
			switch (model.returnTo) {
			case PageName.SummonTopPage:
				Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new SummonTopPagePretask(null, true), null);
				break;
			case PageName.UnitTopPage:
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false, 0), null);
				break;
			default:
				break;
			}

			
		} else {

			// 呼び出し元によって分岐
			PageSwitchUtility.ClearTheHistoryRecursively("conversation_page");
		// 履歴の先頭から2つ剥がす
			string sender = PageRoot.PopHistory ();

			// fromPage in this model decides where an item_list_page sender returns to.
			PageHistoryRuntimeModel model = Singleton<DataBase>.Instance.GetModel<PageHistoryRuntimeModel>();
			

            // With an empty history the page returns to the unit top.
            if (sender == null) {
                sender = "unit_top_page";
            }
            
			// Order matters. An item_list_page sender whose fromPage is null goes to the unit top
			// at the fourth test. One whose fromPage is "party_edit_page" matches the enhancement
			// test and goes to party edit. Only other item_list_page senders reach the plain
			// item_list_page test.
			if (sender == "unit_top_page") {
				Singleton<PageSwitchManager>.Instance.SwitchPage (sender, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask (false, 0), null);
			} else if(sender == "menu_unitlist_page"){
				Singleton<PageSwitchManager>.Instance.SwitchPage("menu_unitlist_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuUnitlistPagePretask(false), null);
			} else if(sender == "evolution_effect_page"){
				Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
			} else if(sender == "image_page" || (sender == "item_list_page" && model != null && model.fromPage == null) ) {
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false, 0), null);
            } else if (sender == "party_edit_page") {
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(5));
            } else if (sender == "enhancement_page" || (model != null && model.fromPage == "party_edit_page")) {
                Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PartyEditPagePretask(4));
			} else if (sender == "item_list_page") {
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false, 0), null);
			} else {
				// Unknown sender: input is reopened so the page stays usable, and an error is
				// logged instead of switching pages.
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
				Debug.LogError("まだ対応ない");
			}
		}

		// The second pop, which also runs in summon mode, removes the extra copy that OnEnable
		// pushed.
		PageRoot.PopHistory ();
	}
	
	/// <summary>
	/// Goes straight to the unit top with a clean load, using the same double-tap guard on the
	/// event mask.
	/// </summary>
	public void OnUnitTopButtonClicked(){
        if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
            return;
        }
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;
        
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false, 0), null);
    }
    
    /// <summary>
    /// Opens the sale confirmation window without the double-tap guard. Its buttons' colliders are
    /// enabled here because OnSaleWindowGroupSaleButtonClicked disables them while a request is in
    /// flight.
    /// </summary>
    public void OnSaleButtonClicked(){
		FixPageRootStack();
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;
        SaleWindow.Window.SetActive(true);
        SaleWindow.SaleButton.collider.enabled = true;
        SaleWindow.CancelButton.collider.enabled = true;
		// The footer menu moves to the default layer while the window is open; the window's cancel
		// and back handlers move it back to the footer layer.
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

    public void OnSkillButtonClicked(){
        OnSkillButtonClickedHandler();
    }

    /// <summary>
    /// Overload for callers that want to leave the footer layer alone by passing false.
    /// </summary>
    public void OnSkillButtonClicked(bool footer = true){
        OnSkillButtonClickedHandler(footer);
    }

    /// <summary>
    /// Opens the skill window behind a double-tap guard. When SkillWindow is not assigned, the mask
    /// is restored right away so the page does not stay locked.
    /// </summary>
    private void OnSkillButtonClickedHandler (bool footer = true){
        if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
            return;
        }
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;

        if (SkillWindow != null) {
            // Lowering the unit camera's depth keeps the unit view behind the window;
            // OnPopupReturnButtonClickedHandler restores 1.
            UnitCamera.camera.depth = -1F;
            SkillWindow.SetActive(true);
        } else {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
        }
        if (footer)
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Cycles the awakening stage in book mode: 0 goes to 1 without a check, and each later step
    /// goes on only while the next stage's detail has a non-blank name, otherwise it wraps to 0.
    /// For a unit with two stages (stage 3 name blank) the sequence is 0, 1, 2, 0.
    /// </summary>
    public void OnAfterEvoButtonClicked(){

    	// The flashing coroutine is stopped before Init restarts it on another pip, so two loops
    	// never drive the shared spriteFlashing.
    	StopCoroutine("doFlashing");

    	UnitSelectedModel mo_ = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
    	CollectionDetailModel collection = mo_.collectionModel;

    	switch(EvolutionLevelStatus){
    		case 0:
    			EvolutionLevelStatus = 1;
    			break;
    		case 1:
    			if(collection.evolutionUnitDetail2.name.Trim()!=String.Empty){
    				EvolutionLevelStatus = 2;
    			}else{
    				EvolutionLevelStatus = 0;
    			}
    			break;
    		case 2:
    			if(collection.evolutionUnitDetail3.name.Trim()!=String.Empty){
    				EvolutionLevelStatus = 3;
    			}else{
    				EvolutionLevelStatus = 0;
    			}
    			break;
    		case 3:
    			if(collection.evolutionUnitDetail4.name.Trim()!=String.Empty){
    				EvolutionLevelStatus = 4;
    			}else{
    				EvolutionLevelStatus = 0;
    			}
    			break;
    		case 4:
    			EvolutionLevelStatus = 0;
    			break;

    	}
    	// Redraws every field for the new stage, then redoes the story buttons, which adjust the
    	// profile height that Init just reset.
    	Init(collection);
    	
    	initStoryButtonAround();
    }

    public void OnPopupReturnButtonClicked() {

        OnPopupReturnButtonClickedHandler();

    }

    public void OnPopupReturnButtonClicked(bool footer = true) {
        OnPopupReturnButtonClickedHandler(footer);
    }

    /// <summary>
    /// Closes the skill window. It restores the unit camera depth and opens input, and when footer
    /// is true it also returns the footer menu to its own layer.
    /// </summary>
    private void OnPopupReturnButtonClickedHandler(bool footer = true) {

        if (SkillWindow != null) {
            UnitCamera.camera.depth = 1F;
            SkillWindow.SetActive(false);
        }

        if (NGUICamera != null) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
        }

        if (footer) {
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }

    }
    
    /// <summary>
    /// Goes to the item list with ItemListPagePretask(1, 1); the materia prompt's OK uses (2, 1).
    /// </summary>
    public void OnMaterialButtonClicked(){
    	if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
    		return;
    	}
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;
        Singleton<PageSwitchManager>.Instance.SwitchPage("item_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ItemListPagePretask(1, 1), null);
    }

    
    /// <summary>
    /// Closes the limit-break popup, restores the dotted background, input and footer, then runs
    /// the tutorial check that Init skipped when it returned early to show the popup.
    /// </summary>
    public void OnPopupLimitBreakOkButtonClicked(){
		SpriteDotBg.SetActive(true);
        PopupLimitbreak.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        StartTutorialWhenIsNeeded();
    }
    
    public void OnPopupSellOkButtonClicked(){
		SpriteDotBg.SetActive(true);
        PopupSell.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Opens the materia prompt. The mask is limited to the 2D popup layer so only the popup reacts
    /// to taps. Units flagged majorCharacter == 1 get the warning popup instead.
    /// </summary>
    public void OnLimitBreakPanelClicked(){
		SpriteDotBg.SetActive(false);
    	NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

		UnitSelectedModel mo_ = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		if(mo_.unitModel != null && mo_.unitModel.unitMst.majorCharacter == 1){ //1:主人公
			PopupWarnCanNotLimitBreak.SetActive(true);
		}else{
    		PopupMoveToMateria.SetActive(true);
		}
    }

    /// <summary>
    /// Stores a MateriaPageParamModel with materiaType 1 for the item list page to read, closes the
    /// prompt and reopens input, then loads the item list.
    /// </summary>
    public void OnPopupMoveToMateriaOkButtonClicked(){
		MateriaPageParamModel materiaType = ScriptableObject.CreateInstance<MateriaPageParamModel>();
		materiaType.materiaType = 1;
		Singleton<DataBase>.Instance.SetModel(materiaType);
		SpriteDotBg.SetActive(true);
		PopupMoveToMateria.SetActive(false);
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		Singleton<PageSwitchManager>.Instance.SwitchPage("item_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ItemListPagePretask(2, 1), null);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the materia prompt and puts back the background, input and footer layer.
    /// </summary>
    public void OnPopupMoveToMateriaCancelButtonClicked(){
		SpriteDotBg.SetActive(true);
    	PopupMoveToMateria.SetActive(false);
    	NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

	/// <summary>
	/// Closes the evolution comparison popup. During the first-evolution-end tutorial input is left
	/// blocked, because the tutorial check run right after takes over.
	/// </summary>
	public void OnEvolutionStatusReturnButtonClicked(){
		SpriteDotBg.SetActive(true);
    	initEvolutionStatusPopup();
        if (TutorialManager.IsFirstEvolutionEnd() == false) {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        StartTutorialWhenIsNeeded();
	}

	/// <summary>
	/// Opens the evolution base-card selection page without the double-tap guard.
	/// </summary>
	public void OnSpriteEvolutionClicked(){
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
	}

	/// <summary>
	/// Empties the comparison popup for its next use. It destroys children whose names contain
	/// "(Clone)", hides every resistance pip and resets the cell cursor to its starting position.
	/// Unity defers Destroy to the end of the frame, so removing while iterating the transform does
	/// not disturb the loop.
	/// </summary>
	public void initEvolutionStatusPopup(){
		foreach(Transform t in EvolutionStatusPopup.transform){
    		if(t.gameObject.name.IndexOf("(Clone)") >= 0){
    			GameObject.Destroy(t.gameObject);
    		}
    	}
		EvolutionStatusSkill1.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill1.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill1.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill1.transform.FindChild ("3").gameObject.SetActive(false);
		EvolutionStatusSkill2.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill2.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill2.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill2.transform.FindChild ("3").gameObject.SetActive(false);
		EvolutionStatusSkill3.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill3.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill3.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill3.transform.FindChild ("3").gameObject.SetActive(false);
		EvolutionStatusSkill4.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill4.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill4.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill4.transform.FindChild ("3").gameObject.SetActive(false);
		EvolutionStatusSkill5.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill5.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill5.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill5.transform.FindChild ("3").gameObject.SetActive(false);
		EvolutionStatusSkill6.transform.FindChild ("0").gameObject.SetActive(false);
		EvolutionStatusSkill6.transform.FindChild ("1").gameObject.SetActive(false);
		EvolutionStatusSkill6.transform.FindChild ("2").gameObject.SetActive(false);
		EvolutionStatusSkill6.transform.FindChild ("3").gameObject.SetActive(false);
		// Back to the field initializer values; every GenerateCell call moves the y cursor down,
		// so skipping this would stack new cells below the old positions.
		cell_offset_x = -297F;
		cell_offset_y = -190F;
		EvolutionStatusPopup.SetActive(false);
	}		
    #endregion
    
    #region UI Initialize
    /// <summary>
    /// Dispatches to the Init overload for the current mode: CollectionDetailModel for book,
    /// UnitMstModel for summon, and the owned UnitSimpleModel otherwise. With no UnitSelectedModel
    /// stored, only the story buttons and scroll reset run.
    /// </summary>
    private void Init() {
    	// Zeroed first because only the owned-unit overload writes real materia differences.
    	LabelHpCostNum.text = "0";
    	LabelAttackCostNum.text = "0";
    	LabelDefenseCostNum.text = "0";

		UnitSelectedModel model = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
		int battleType = 0;
		if(model != null){
			// Enables the sale button, if it is active, before the mode branches; book mode
			// disables it again after its own Init.
			activateSaleButton();
			if(PageSettings == BOOK_SETTINGS){
		        CollectionDetailModel collection = model.collectionModel;
		        battleType = collection.unitDetail.battleType;
		        // The awakening button is active only when the collection entry has at least one
		        // awakening stage. It is registered only when it has no UICustomButtonMessage
		        // component yet, so repeated Inits do not add it twice.
		        if(collection.collectionEvolutionLevel > 0){
		        	AfterEvoButton.SetActive(true);
		        	if(!AfterEvoButton.GetComponent<UICustomButtonMessage>())
		        	{
						RegistUIButton(
							AfterEvoButton,
							"OnAfterEvoButtonClicked",
							UIButtonMessage.Trigger.OnClick,
							0.5f
							);
					}
		            AfterEvoButton.collider.enabled = true;
		            AfterEvoButton.GetComponentInChildren<UISprite>().color = Color.white;
		            AfterEvoButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

		        }else{
		        	// No awakening stages: the button stays visible but its handler and collider
		        	// are removed and it is drawn grey.
		        	AfterEvoButton.SetActive(true);
		        	UnregistUIButton(AfterEvoButton);

		            AfterEvoButton.collider.enabled = false;
		            AfterEvoButton.GetComponentInChildren<UISprite>().color = Color.gray;
		            AfterEvoButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
		        }

		        Init(collection);
				deactivateSaleButton();
			}else if(PageSettings == SUMMON_SETTINGS){
				// Summon mode fills the display and then the sale window from the master data of
				// the summoned unit.
				Init(model.unitMstModel);
		        battleType = model.unitMstModel.battleType;
				setSellInfo(model.unitMstModel);
			}else{
				// Default and evolution modes use the owned unit instance.
				Init(model.unitModel);
		        battleType = model.unitModel.unitMst.battleType;
				setSellInfo(model.unitModel);
			}

            // Battle type 4 is the healing type (see setType), so the comparison popup's stat
            // title is swapped to the healing-power label.
            if (LabelEvolutionStatusAttackHealTitle != null) {
			    if (battleType == 4) {
				    LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = "回復力";
			    } else {
				    LabelEvolutionStatusAttackHealTitle.GetComponent<UILabel>().text = "攻撃力";
		        }
            }
		}

		initStoryButtonAround();

        PanelDetail.ResetPosition();
    }

    /// <summary>
    /// Shows up to two story buttons for stories whose userQuestState is 3. It grows the profile
    /// panel to make room, by 110 for the first and 180 for the second. The height is added to the
    /// current value, so it relies on an Init having just set the base height. With no story model
    /// stored nothing changes.
    /// </summary>
    private void initStoryButtonAround() {
		    UnitStoryMstModel[] unitStoryMst = Singleton<DataBase>.Instance.GetModel<UnitStoryMstModel[]>();
		    if (unitStoryMst != null) {
		
			    StoryButton1.SetActive(false);
			    StoryButton2.SetActive(false);
			    // Found by object name across the scene each call; the same lookup appears in
			    // every Init overload.
			    UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
			
			    if (unitStoryMst.Length > 0 && unitStoryMst[0].userQuestState == 3)
			    {
				    // ストーリー１が開かれているの解放
				    StoryButton1.SetActive (true);
				    StoryButton1.GetComponentInChildren<UILabel> ().text = unitStoryMst [0].title;
				    // The quest id is kept in the object name and read back by
				    // OnStoryButtonClicked.
				    StoryButton1.name = unitStoryMst [0].questId.ToString ();
                RegistUIButton(
					StoryButton1,
					"OnStoryButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f
				);
				    sprite_4_Profile.height = sprite_4_Profile.height + 110;
				    // Placed just under the flavor text. For a flavor label 300 high, button one
				    // sits at y -370 and button two at y -450.
				    StoryButton1.transform.localPosition = new Vector3 (0, -1 * (LabelFlavor.height + 70), 0);
			    }
			    
			    if (unitStoryMst.Length > 1 && unitStoryMst[1].userQuestState == 3)
			    {
				    // ストーリー2が開かれているの解放
				    StoryButton2.SetActive (true);
				    StoryButton2.GetComponentInChildren<UILabel> ().text = unitStoryMst [1].title;
				    
				    StoryButton2.name = unitStoryMst [1].questId.ToString ();
                RegistUIButton(
					StoryButton2,
					"OnStoryButtonClicked",
					UIButtonMessage.Trigger.OnClick,
					0.5f
				);
				    
				    sprite_4_Profile.height = sprite_4_Profile.height + 180;
				    StoryButton2.transform.localPosition = new Vector3 (0, -1 * (LabelFlavor.height + 150), 0);
			    }
		    }
    }

	/// <summary>
	/// Fills the page from collection data for the stage held in EvolutionLevelStatus. Stage 0
	/// reads unitDetail and stages 1 to 4 read evolutionUnitDetail1 to 4, with the same steps in
	/// each branch. Levels are shown as 1 over the default max, limit break as 0, and skill level
	/// labels are hidden. Stage n shows n pips and flashes the last one.
	/// </summary>
	private void Init(CollectionDetailModel collection){
		// The four pip children are looked up once per call and then set by the matching branch.
		GameObject sprite_evolution_0 = SpriteEvolution.gameObject.transform.FindChild("Sprite_evolution_0").gameObject;
		GameObject sprite_evolution_1 = SpriteEvolution.gameObject.transform.FindChild("Sprite_evolution_1").gameObject;
		GameObject sprite_evolution_2 = SpriteEvolution.gameObject.transform.FindChild("Sprite_evolution_2").gameObject;
		GameObject sprite_evolution_3 = SpriteEvolution.gameObject.transform.FindChild("Sprite_evolution_3").gameObject;
		if(EvolutionLevelStatus == 0){
	        LabelName.text = collection.unitDetail.name;
	        // A collection entry is not an owned unit, so the current level is always shown as 1.
	        LabelLv.text = String.Format("{0}/{1}", 1, collection.unitDetail.defaultMaxLevel);
	        LabelHp.text = collection.unitDetail.defaultHp.ToString();
			LabelCost.text = collection.unitDetail.deckCost.ToString();
	        LabelAtk.text = collection.unitDetail.defaultAttack.ToString();
	        LabelDef.text = collection.unitDetail.defaultDefense.ToString();
	        LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.superSkillName.Trim(), "nl");
	        LabelSuperSkillLevel.enabled = false;
	        LabelSuperSkillLevel2.enabled = false;
	        PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.superSkillName, string.Empty);
	        PopupLabelSkillLevel.text = "1";
	        PopupLabelSkillStatement.text = collection.unitDetail.superSkillStatement;
	        LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.esotericSkillName.Trim(), "nl");
	        LabelEsotericSkillLevel.enabled = false;
	        LabelEsotericSkillLevel2.enabled = false;
	        PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.esotericSkillName, string.Empty);
	        PopupLabelUltraSkillStatement.text = collection.unitDetail.esotericSkillStatement;
	        LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.leaderSkillName, string.Empty);
	        LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.unitDetail.leaderSkillStatement.Trim(), "nl");
	        LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.unitDetail.flavorText, "nl"));
	        UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
	        // The profile background is sized to the flavor text plus 70, before
	        // initStoryButtonAround adds room for story buttons.
	        sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
	        // 覚醒に必要な情報
	        setRareStar(collection.unitDetail.rarity, collection.unitDetail.evolutionLevel > 0 ? true : false);
	        
	        setType(collection.unitDetail.battleType);
	        setAttribute(collection.unitDetail.attribute);
	        // 毒
	        setSkillCount(Skill1, collection.unitDetail.poisonResistance);
	        // しびれ
	        setSkillCount(Skill2, collection.unitDetail.paralysisResistance);
	        // 魅了
	        setSkillCount(Skill3, collection.unitDetail.petrifactionResistance);
	        // 沈黙
	        setSkillCount(Skill4, collection.unitDetail.silenceResistance);
	        // 幻惑
	        setSkillCount(Skill5, collection.unitDetail.darknessResistance);
	        // 呪い
	        setSkillCount(Skill6, collection.unitDetail.curseResistance);
	
	        setLimitBreak(0);
            setArousal(collection.unitDetail.evolutionLevel > 0 ? true : false);
	        
	        // The story progress value is passed as clearLevel; 0 makes setUnitSkill show the
	        // not-acquired text instead of the skill.
	        setUnitSkill(1, collection.unitStory1, collection.unitDetail.unitSkillName1, collection.unitDetail.unitSkillStatement1);
    	    setUnitSkill(2, collection.unitStory2, collection.unitDetail.unitSkillName2, collection.unitDetail.unitSkillStatement2);
            
			LabelExtendHp.text = "0";
			LabelExtendAtk.text = "0";
			LabelExtendDef.text = "0";
            // No experience is tracked for collection entries, so a dash is shown.
            NeedExpNum.text = string.Format("-");

			// The image is looked up as "unit/full" plus img plus ".png". If it is not found, the
			// previous texture stays.
			TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", collection.unitDetail.img + ".png");
            if(textureModel != null){
                TextureUnit.mainTexture = textureModel.Texture;
            }
			
			// Old models are removed before the new one is created, so only one character sits
			// under TransUnit.
			foreach( Transform n in TransUnit ) {
				GameObject.Destroy( n.gameObject );
			}		
			// Creates the character model from the "lightcharacter" bundle, parents it under
			// TransUnit and resets it, which GameObjectUtility.Reset appears to do for its local
			// placement.
			GameObject unit = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.unitDetail.assetName).Assetbundle.mainAsset ) as GameObject;
			unit.transform.parent = TransUnit;
			GameObjectUtility.Reset( unit );
			
			// Kept on the shared selection model so other pages can use the spawned model.
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            ums.dotUnit = unit;
            
        	// The label names the stage the next tap will show; for stage 0 that is the first
        	// awakening.
        	AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "覚醒１";
        	// Stopping by name works because every start in this class also uses the string name.
        	StopCoroutine("doFlashing");
        	sprite_evolution_0.SetActive(false);
        	sprite_evolution_1.SetActive(false);
        	sprite_evolution_2.SetActive(false);
        	sprite_evolution_3.SetActive(false);
        	// Colours go back to opaque white because the flashing coroutine leaves an orange tint
        	// on whichever pip it last drove.
        	sprite_evolution_0.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_1.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_2.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_3.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
		}else if(EvolutionLevelStatus == 1){
			LabelName.text = collection.evolutionUnitDetail1.name;
			LabelLv.text = String.Format("{0}/{1}", 1, collection.evolutionUnitDetail1.defaultMaxLevel);
			LabelHp.text = collection.evolutionUnitDetail1.defaultHp.ToString();
			LabelCost.text = collection.evolutionUnitDetail1.deckCost.ToString();
			LabelAtk.text = collection.evolutionUnitDetail1.defaultAttack.ToString();
			LabelDef.text = collection.evolutionUnitDetail1.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.superSkillName.Trim(), "nl");
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.evolutionUnitDetail1.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.esotericSkillStatement, "nl");
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.leaderSkillStatement.Trim(), "nl");
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail1.flavorText, "nl"));
			UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
			sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
			
			setRareStar(collection.evolutionUnitDetail1.rarity, collection.evolutionUnitDetail1.evolutionLevel > 0 ? true : false);
			setType(collection.evolutionUnitDetail1.battleType);
			setAttribute(collection.evolutionUnitDetail1.attribute);
			// 毒
			setSkillCount(Skill1, collection.evolutionUnitDetail1.poisonResistance);
			// しびれ
			setSkillCount(Skill2, collection.evolutionUnitDetail1.paralysisResistance);
			// 魅了
			setSkillCount(Skill3, collection.evolutionUnitDetail1.petrifactionResistance);
			// 沈黙
			setSkillCount(Skill4, collection.evolutionUnitDetail1.silenceResistance);
			// 幻惑
			setSkillCount(Skill5, collection.evolutionUnitDetail1.darknessResistance);
			// 呪い
			setSkillCount(Skill6, collection.evolutionUnitDetail1.curseResistance);

			setLimitBreak(0);
            setArousal(collection.evolutionUnitDetail1.evolutionLevel > 0 ? true : false);
			
			setUnitSkill(1, collection.unitStory1, collection.evolutionUnitDetail1.unitSkillName1, collection.evolutionUnitDetail1.unitSkillStatement1);
    	    setUnitSkill(2, collection.unitStory2, collection.evolutionUnitDetail1.unitSkillName2, collection.evolutionUnitDetail1.unitSkillStatement2);

			TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", collection.evolutionUnitDetail1.img + ".png");
            if(textureModel != null){
                TextureUnit.mainTexture = textureModel.Texture;
            }
			
			foreach( Transform n in TransUnit ) {
				GameObject.Destroy( n.gameObject );
			}		
			GameObject unit = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.evolutionUnitDetail1.assetName).Assetbundle.mainAsset ) as GameObject;
			unit.transform.parent = TransUnit;
			GameObjectUtility.Reset( unit );
			
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            ums.dotUnit = unit;
            // The label follows the same rule as OnAfterEvoButtonClicked: a blank name for the
            // next stage means there is nothing further, and the "未覚醒" text is shown.
            if(collection.evolutionUnitDetail2.name.Trim() != String.Empty){
    			AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "覚醒２";
            }else{
            	AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "未覚醒";
            }
        	sprite_evolution_0.SetActive(true);
        	sprite_evolution_1.SetActive(false);
        	sprite_evolution_2.SetActive(false);
        	sprite_evolution_3.SetActive(false);
        	// Must be set before StartCoroutine, because the coroutine reads spriteFlashing as
        	// soon as it starts.
        	spriteFlashing = sprite_evolution_0.GetComponent<UISprite>();
        	StartCoroutine("doFlashing");
        	sprite_evolution_1.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_2.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_3.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
		}else if(EvolutionLevelStatus == 2){
			LabelName.text = collection.evolutionUnitDetail2.name;
			LabelLv.text = String.Format("{0}/{1}", 1, collection.evolutionUnitDetail2.defaultMaxLevel);
			LabelHp.text = collection.evolutionUnitDetail2.defaultHp.ToString();
			LabelCost.text = collection.evolutionUnitDetail2.deckCost.ToString();
			LabelAtk.text = collection.evolutionUnitDetail2.defaultAttack.ToString();
			LabelDef.text = collection.evolutionUnitDetail2.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.superSkillName.Trim(), "nl");
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.evolutionUnitDetail2.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.esotericSkillStatement, "nl");
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.leaderSkillStatement.Trim(), "nl");
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail2.flavorText, "nl"));
			UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
			sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
			
			setRareStar(collection.evolutionUnitDetail2.rarity, collection.evolutionUnitDetail2.evolutionLevel > 0 ? true : false);
			setType(collection.evolutionUnitDetail2.battleType);
			setAttribute(collection.evolutionUnitDetail2.attribute);
			// 毒
			setSkillCount(Skill1, collection.evolutionUnitDetail2.poisonResistance);
			// しびれ
			setSkillCount(Skill2, collection.evolutionUnitDetail2.paralysisResistance);
			// 魅了
			setSkillCount(Skill3, collection.evolutionUnitDetail2.petrifactionResistance);
			// 沈黙
			setSkillCount(Skill4, collection.evolutionUnitDetail2.silenceResistance);
			// 幻惑
			setSkillCount(Skill5, collection.evolutionUnitDetail2.darknessResistance);
			// 呪い
			setSkillCount(Skill6, collection.evolutionUnitDetail2.curseResistance);

			setLimitBreak(0);
            setArousal(collection.evolutionUnitDetail2.evolutionLevel > 0 ? true : false);

			setUnitSkill(1, collection.unitStory1, collection.evolutionUnitDetail2.unitSkillName1, collection.evolutionUnitDetail2.unitSkillStatement1);
    	    setUnitSkill(2, collection.unitStory2, collection.evolutionUnitDetail2.unitSkillName2, collection.evolutionUnitDetail2.unitSkillStatement2);

			TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", collection.evolutionUnitDetail2.img + ".png");
            if(textureModel != null){
                TextureUnit.mainTexture = textureModel.Texture;
            }
			
			foreach( Transform n in TransUnit ) {
				GameObject.Destroy( n.gameObject );
			}		
			GameObject unit = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.evolutionUnitDetail2.assetName).Assetbundle.mainAsset ) as GameObject;
			unit.transform.parent = TransUnit;
			GameObjectUtility.Reset( unit );
			
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            ums.dotUnit = unit;
            if(collection.evolutionUnitDetail3.name.Trim() != String.Empty){
    			AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "覚醒３";
            }else{
            	AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "未覚醒";
            }
        	sprite_evolution_0.SetActive(true);
        	sprite_evolution_1.SetActive(true);
        	sprite_evolution_2.SetActive(false);
        	sprite_evolution_3.SetActive(false);
        	sprite_evolution_0.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	spriteFlashing = sprite_evolution_1.GetComponent<UISprite>();
        	StartCoroutine("doFlashing");
        	sprite_evolution_2.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_3.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
		}else if(EvolutionLevelStatus == 3){
			LabelName.text = collection.evolutionUnitDetail3.name;
			LabelLv.text = String.Format("{0}/{1}", 1, collection.evolutionUnitDetail3.defaultMaxLevel);
			LabelHp.text = collection.evolutionUnitDetail3.defaultHp.ToString();
			LabelCost.text = collection.evolutionUnitDetail3.deckCost.ToString();
			LabelAtk.text = collection.evolutionUnitDetail3.defaultAttack.ToString();
			LabelDef.text = collection.evolutionUnitDetail3.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.superSkillName.Trim(), "nl");
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.evolutionUnitDetail3.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.esotericSkillStatement, "nl");
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.leaderSkillStatement.Trim(), "nl");
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail3.flavorText, "nl"));
			UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
			sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
			
			setRareStar(collection.evolutionUnitDetail3.rarity, collection.evolutionUnitDetail3.evolutionLevel > 0 ? true : false);
			setType(collection.evolutionUnitDetail3.battleType);
			setAttribute(collection.evolutionUnitDetail3.attribute);
			// 毒
			setSkillCount(Skill1, collection.evolutionUnitDetail3.poisonResistance);
			// しびれ
			setSkillCount(Skill2, collection.evolutionUnitDetail3.paralysisResistance);
			// 魅了
			setSkillCount(Skill3, collection.evolutionUnitDetail3.petrifactionResistance);
			// 沈黙
			setSkillCount(Skill4, collection.evolutionUnitDetail3.silenceResistance);
			// 幻惑
			setSkillCount(Skill5, collection.evolutionUnitDetail3.darknessResistance);
			// 呪い
			setSkillCount(Skill6, collection.evolutionUnitDetail3.curseResistance);

			setLimitBreak(0);
            setArousal(collection.evolutionUnitDetail3.evolutionLevel > 0 ? true : false);

			setUnitSkill(1, collection.unitStory1, collection.evolutionUnitDetail3.unitSkillName1, collection.evolutionUnitDetail3.unitSkillStatement1);
    	    setUnitSkill(2, collection.unitStory2, collection.evolutionUnitDetail3.unitSkillName2, collection.evolutionUnitDetail3.unitSkillStatement2);

			TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", collection.evolutionUnitDetail3.img + ".png");
            if(textureModel != null){
                TextureUnit.mainTexture = textureModel.Texture;
            }
			
			foreach( Transform n in TransUnit ) {
				GameObject.Destroy( n.gameObject );
			}		
			GameObject unit = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.evolutionUnitDetail3.assetName).Assetbundle.mainAsset ) as GameObject;
			unit.transform.parent = TransUnit;
			GameObjectUtility.Reset( unit );
			
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            ums.dotUnit = unit;
            if(collection.evolutionUnitDetail4.name.Trim() != String.Empty){
    			AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "覚醒４";
            }else{
            	AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "未覚醒";
            }
        	sprite_evolution_0.SetActive(true);
        	sprite_evolution_1.SetActive(true);
        	sprite_evolution_2.SetActive(true);
        	sprite_evolution_3.SetActive(false);
        	sprite_evolution_0.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_1.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	spriteFlashing = sprite_evolution_2.GetComponent<UISprite>();
        	StartCoroutine("doFlashing");
        	sprite_evolution_3.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
		}else if(EvolutionLevelStatus == 4){
			LabelName.text = collection.evolutionUnitDetail4.name;
			LabelLv.text = String.Format("{0}/{1}", 1, collection.evolutionUnitDetail4.defaultMaxLevel);
			LabelHp.text = collection.evolutionUnitDetail4.defaultHp.ToString();
			LabelCost.text = collection.evolutionUnitDetail4.deckCost.ToString();
			LabelAtk.text = collection.evolutionUnitDetail4.defaultAttack.ToString();
			LabelDef.text = collection.evolutionUnitDetail4.defaultDefense.ToString();
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.superSkillName.Trim(), "nl");
			LabelSuperSkillLevel.enabled = false;
			LabelSuperSkillLevel2.enabled = false;
			PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.superSkillName, string.Empty);
			PopupLabelSkillLevel.text = "1";
			PopupLabelSkillStatement.text = collection.evolutionUnitDetail4.superSkillStatement;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.esotericSkillName.Trim(), "nl");
			LabelEsotericSkillLevel.enabled = false;
			LabelEsotericSkillLevel2.enabled = false;
			PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.esotericSkillName, string.Empty);
			PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.esotericSkillStatement, "nl");
			LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.leaderSkillName, string.Empty);
			LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.leaderSkillStatement.Trim(), "nl");
			LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(collection.evolutionUnitDetail4.flavorText, "nl"));
			UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
			sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
			
			setRareStar(collection.evolutionUnitDetail4.rarity, collection.evolutionUnitDetail4.evolutionLevel > 0 ? true : false);
			setType(collection.evolutionUnitDetail4.battleType);
			setAttribute(collection.evolutionUnitDetail4.attribute);
			// 毒
			setSkillCount(Skill1, collection.evolutionUnitDetail4.poisonResistance);
			// しびれ
			setSkillCount(Skill2, collection.evolutionUnitDetail4.paralysisResistance);
			// 魅了
			setSkillCount(Skill3, collection.evolutionUnitDetail4.petrifactionResistance);
			// 沈黙
			setSkillCount(Skill4, collection.evolutionUnitDetail4.silenceResistance);
			// 幻惑
			setSkillCount(Skill5, collection.evolutionUnitDetail4.darknessResistance);
			// 呪い
			setSkillCount(Skill6, collection.evolutionUnitDetail4.curseResistance);

			setLimitBreak(0);
            setArousal(collection.evolutionUnitDetail4.evolutionLevel > 0 ? true : false);
			
			setUnitSkill(1, collection.unitStory1, collection.evolutionUnitDetail4.unitSkillName1, collection.evolutionUnitDetail4.unitSkillStatement1);
    	    setUnitSkill(2, collection.unitStory2, collection.evolutionUnitDetail4.unitSkillName2, collection.evolutionUnitDetail4.unitSkillStatement2);

			TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", collection.evolutionUnitDetail4.img + ".png");
            if(textureModel != null){
                TextureUnit.mainTexture = textureModel.Texture;
            }
			
			foreach( Transform n in TransUnit ) {
				GameObject.Destroy( n.gameObject );
			}		
			GameObject unit = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", collection.evolutionUnitDetail4.assetName).Assetbundle.mainAsset ) as GameObject;
			unit.transform.parent = TransUnit;
			GameObjectUtility.Reset( unit );
			
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            ums.dotUnit = unit;
    		// No fifth stage exists, so there is no name check here, unlike stages 1 to 3.
    		AfterEvoButtonLabel.GetComponent<UIGradientLabel>().text = "未覚醒";
        	sprite_evolution_0.SetActive(true);
        	sprite_evolution_1.SetActive(true);
        	sprite_evolution_2.SetActive(true);
        	sprite_evolution_3.SetActive(true);
        	sprite_evolution_0.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_1.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	sprite_evolution_2.GetComponent<UISprite>().color = new Color (1f, 1f, 1f, 1f);
        	spriteFlashing = sprite_evolution_3.GetComponent<UISprite>();
        	StartCoroutine("doFlashing");
		}

		// Runs the tutorial check once per redraw, then scrolls the detail panel back to its
		// start.
		StartTutorialWhenIsNeeded();
        PanelDetail.ResetPosition();
	}

  	/// <summary>
  	/// Pip currently animated by doFlashing; it is reassigned before each StartCoroutine.
  	/// </summary>
  	private UISprite spriteFlashing;
  	/// <summary>
  	/// Seconds between colour swaps.
  	/// </summary>
  	private float intervalOfFlashing = 0.45f;

  	/// <summary>
  	/// Endless loop that toggles spriteFlashing between an orange tint at alpha 0.5 and the same
  	/// tint at alpha 1, every intervalOfFlashing seconds. It ends only through
  	/// StopCoroutine("doFlashing") or when the behaviour is disabled.
  	/// </summary>
  	private IEnumerator doFlashing(){
    	// Forcing alpha to exactly 0.5 first means the loop's exact float comparisons always
    	// match. The first pass then switches the pip to opaque orange.
    	Color color_work = spriteFlashing.color;
    	spriteFlashing.color = new Color(color_work.r, color_work.g, color_work.b, 0.5f);
    	
    	// Only the values 1 and 0.5 are ever assigned to alpha, so one of the two equality tests
    	// always matches.
    	while (true) {
      		if(spriteFlashing.color.a == 1.0f){
        		spriteFlashing.color = new Color (1f,0.4f,0.01f,0.5f);
      		}else if(spriteFlashing.color.a == 0.5f){
        		spriteFlashing.color = new Color (1f,0.4f,0.01f,1f);
      		}
      		yield return new WaitForSeconds(intervalOfFlashing);
    	}
  	}



  	/// <summary>
  	/// Builds the profile text in this order: a weapon-type line, a team line and a blank line,
  	/// then the flavor text, then unlock conditions for the first two unit stories. The story array
  	/// is read without a null check, so the UnitStoryMstModel array must be stored whenever an Init
  	/// runs.
  	/// </summary>
  	private string SetFlavorText(string flavorText){
  		UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
  		string job = string.Empty;
  		string jobString = string.Empty;
        string belongings = string.Empty;
        string belongingString = string.Empty;
        string question = string.Empty;
        
        // Summon results read job and team from unitMstModel and owned units read them from
        // unitModel; either falls back to the collection entry when that model is null.
        if(ums.fromSummon){
            job = ums.unitMstModel == null ? ums.collectionModel.unitDetail.jobName : ums.unitMstModel.jobName;
	    	jobString = "武器タイプ：" + job + Environment.NewLine;
            belongings = ums.unitMstModel == null ? ums.collectionModel.unitDetail.teamName : ums.unitMstModel.teamName;
	    	belongingString = "所属：" + belongings + Environment.NewLine + Environment.NewLine;

        }else{
            job = ums.unitModel == null ? ums.collectionModel.unitDetail.jobName : ums.unitModel.unitMst.jobName;
	    	jobString = "武器タイプ：" + job + Environment.NewLine;
            belongings = ums.unitModel == null ? ums.collectionModel.unitDetail.teamName : ums.unitModel.unitMst.teamName;
	    	belongingString = "所属：" + belongings + Environment.NewLine + Environment.NewLine;
        }
  		UnitStoryMstModel[] unitStoryMst = Singleton<DataBase>.Instance.GetModel<UnitStoryMstModel[]>();
    	// Each story block adds two blank lines, a heading, then the conditions from getCondition1
    	// and getCondition2. An empty story array adds nothing.
    	if(unitStoryMst.Length > 0){
    		question = question + Environment.NewLine + Environment.NewLine;
    		question = question + "◆ストーリー①解放条件" + Environment.NewLine;
            question += getCondition1(unitStoryMst[0]);
            question += getCondition2(unitStoryMst[0]);

    		if(unitStoryMst.Length > 1){
		    	question = question + Environment.NewLine + Environment.NewLine;
		    	question = question + "◆ストーリー②解放条件" + Environment.NewLine;
	            question += getCondition1(unitStoryMst[1]);
	            question += getCondition2(unitStoryMst[1]);
	        }
    	}

    	// Order is fixed: job, team, flavor, then story conditions.
    	return jobString + belongingString + flavorText + question;
	}

    /// <summary>
    /// Turns condition type 1 into a level requirement built from openConditionDetail1, type 2 into
    /// a story-one clear, and type 4 into a named main-quest clear. Any other type gives an empty
    /// string.
    /// </summary>
    string getCondition1(UnitStoryMstModel unitStoryMst) {
        switch (unitStoryMst.openConditionType1) {
	    case 1:
		    return "・ユニットLv" + unitStoryMst.openConditionDetail1 + "到達";
        case 2:
            return "・ストーリー①クリア";
        case 4:
		    return "・メインクエスト" + Environment.NewLine + "『" + unitStoryMst.quest1ToClearName + "』をクリア";
        default:
            return String.Empty;
        }
    }
    /// <summary>
    /// Same mapping for the second condition. Each text starts with a newline so it lands on its
    /// own line under the first; an unknown type adds no blank line.
    /// </summary>
    string getCondition2(UnitStoryMstModel unitStoryMst) {
        switch (unitStoryMst.openConditionType2) {
        case 1:
            return Environment.NewLine + "・ユニットLv" + unitStoryMst.openConditionDetail2 + "到達";
        case 2:
            return Environment.NewLine + "・ストーリー①クリア";
        case 4:
            return Environment.NewLine + "・メインクエスト" + Environment.NewLine + "『" + unitStoryMst.quest2ToClearName + "』をクリア";
        default:
            return String.Empty;
        }
    }

  	/// <summary>
  	/// Fills the page from an owned unit. It covers stats with limit-break max level, materia
  	/// effects, resistances, unit skills and experience progress, and the evolution comparison
  	/// popup when the page was reached from the evolution effect page. It ends with the tutorial
  	/// check, which returns early while that popup is open.
  	/// </summary>
  	private void Init(UnitSimpleModel unit){
	    PartyCostOverModel pcom = Singleton<DataBase>.Instance.GetModel<PartyCostOverModel>();
	    // A pending cost-over flag from an awakening shows the notice once. The model is cleared
	    // before showing, so the next Init does not show it again.
	    if (pcom != null && pcom.isPartyCostOver)
	    {
	        Singleton<DataBase>.Instance.SetModel<PartyCostOverModel>(null);
	        ShowCostOverWindow(pcom, unit.unitMst.name);
	    }

        
		LabelName.text = unit.unitMst.name;
		// Max level = defaultMaxLevel + addLevel × limitBreakLevel. For example, level 30 with
		// default max 50, addLevel 5 and limit-break level 2 shows "30/60".
		LabelLv.text = String.Format("{0}/{1}", unit.unitLevel, unit.unitStatusMst.defaultMaxLevel + (unit.unitStatusMst.addLevel * unit.limitBreakLevel));
		LabelCost.text = unit.unitMst.deckCost.ToString();
		LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.superSkillMst.name.Trim(), "nl");
		// The same level is written into two labels with different NGUI colour tags.
		LabelSuperSkillLevel.text = string.Format("[4f2b10]{0}[-]", unit.unitSuperSkillLevel);
		LabelSuperSkillLevel.enabled = true;
		LabelSuperSkillLevel2.text = string.Format("[ffd11b]{0}[-]", unit.unitSuperSkillLevel);
		LabelSuperSkillLevel2.enabled = true;
		PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(unit.unitMst.superSkillMst.name, string.Empty);
		PopupLabelSkillLevel.text = unit.unitSuperSkillLevel.ToString();
		PopupLabelSkillStatement.text = unit.unitMst.superSkillMst.statement;
		LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.name.Trim(), "nl");
		LabelEsotericSkillLevel.text = string.Format("[4f2b10]{0}[-]", unit.unitEsotericSkillLevel);
		LabelEsotericSkillLevel.enabled = true;
		LabelEsotericSkillLevel2.text = string.Format("[ffd11b]{0}[-]", unit.unitEsotericSkillLevel);
		LabelEsotericSkillLevel2.enabled = true;
		PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.name, string.Empty);
		PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.unitMst.esotericSkillMst.statement, "nl");
		LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(unit.unitMst.leaderSkill.name, string.Empty);
		LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(unit.unitMst.leaderSkill.statement.Trim(), "nl");
		LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(unit.unitMst.flavorText, "nl"));
		UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
		sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 70;
        // Growth bonuses scale linearly with the extend levels; an HP growth value of 10 at extend
        // level 3 shows 30.
        int hp_power = UnitUnionMstModel.Get().growupValue.hp * unit.extendHpLv;
        int attack_power = UnitUnionMstModel.Get().growupValue.attack * unit.extendAttackLv;
        int defence_power = UnitUnionMstModel.Get().growupValue.defense * unit.extendDefenseLv;
		int hp_power_costNum = 0;
		int attack_power_costNum = 0;
		int defence_power_costNum = 0;
		// The materia difference is the materia-adjusted stat minus the unit's original stat. It
		// is used only when materia data exists with a unitMstId above 0; for example, 1200
		// against 1100 shows 100. Otherwise the labels stay "0".
		if(unit.materiaEffectedUnitData != null && unit.materiaEffectedUnitData.unitMstId > 0){
			hp_power_costNum = unit.materiaEffectedUnitData.hp - unit.originHp;
			attack_power_costNum = unit.materiaEffectedUnitData.attack - unit.originAttack;
			defence_power_costNum = unit.materiaEffectedUnitData.defense - unit.originDefense;
		}
		LabelExtendHp.text = hp_power.ToString();
		LabelExtendAtk.text = attack_power.ToString();
		LabelExtendDef.text = defence_power.ToString();
		LabelHpCostNum.text = hp_power_costNum.ToString();
		LabelAttackCostNum.text = attack_power_costNum.ToString();
		LabelDefenseCostNum.text = defence_power_costNum.ToString();

		// The main stat labels show base values; the growth and materia amounts are shown
		// separately above.
		LabelHp.text = unit.baseHp.ToString();
		LabelAtk.text = unit.baseAttack.ToString();
		LabelDef.text = unit.baseDefense.ToString();
		MateriaName.text = unit.materiaMst.name;
		MateriaDetail.text = unit.materiaMst.description;
		// A null or empty image name hides the materia picture. If the name is set but the texture
		// is not found, the picture's visibility is left as it was.
		if(unit.materiaMst.img != null && unit.materiaMst.img != string.Empty){
			Texture2D tex = null;
			TextureModel txt = TextureListModel.GetTextureModel("item/material",unit.materiaMst.img + ".jpg");
			if(txt != null){
				tex = txt.Texture;
				MateriaImgTexture.mainTexture = tex;
				MateriaImgTexture.gameObject.SetActive(true);
			}
		}else{
			MateriaImgTexture.gameObject.SetActive(false);
		}
		// 覚醒に必要な情報
		setRareStar(unit.unitMst.rarity, unit.unitMst.evolutionLevel > 0 ? true : false);
		setType(unit.unitMst.battleType);
		setAttribute(unit.unitMst.attribute);
		// 限界突破に必要な情報
		setLimitBreak(Mathf.Clamp(unit.limitBreakLevel,0,4));
		setEvolutionBreak(unit.unitMst.evolutionLevel);
		setArousal(unit.unitMst.evolutionLevel > 0 ? true : false);
		// ユニットストーリーを伴うスキル
		setUnitSkill(1, unit.protectUnitSkill1 == 1 ? 0 : 1, unit.unitMst.unitSkill1.name, unit.unitMst.unitSkill1.statement);
		setUnitSkill(2, unit.protectUnitSkill2 == 1 ? 0 : 1, unit.unitMst.unitSkill2.name, unit.unitMst.unitSkill2.statement);
		// With materia data, each gauge uses the materia-adjusted resistance where it differs from
		// the base value; without materia the base values are used.
		if(unit.materiaEffectedUnitData != null && unit.materiaEffectedUnitData.unitMstId > 0){
    		if(unit.unitMst.poisonResistance != unit.materiaEffectedUnitData.unitMst.poisonResistance){
                // 毒
                setSkillCount(Skill1, unit.materiaEffectedUnitData.unitMst.poisonResistance);
    		}else{
                setSkillCount(Skill1, unit.unitMst.poisonResistance);
    		}
    		if(unit.unitMst.paralysisResistance != unit.materiaEffectedUnitData.unitMst.paralysisResistance){
                // しびれ
                setSkillCount(Skill2, unit.materiaEffectedUnitData.unitMst.paralysisResistance);
    		}else{
                setSkillCount(Skill2, unit.unitMst.paralysisResistance);
    		}
    		if(unit.unitMst.petrifactionResistance != unit.materiaEffectedUnitData.unitMst.petrifactionResistance){
                // 魅了
                setSkillCount(Skill3, unit.materiaEffectedUnitData.unitMst.petrifactionResistance);
    		}else{
                setSkillCount(Skill3, unit.unitMst.petrifactionResistance);
    		}
    		if(unit.unitMst.silenceResistance != unit.materiaEffectedUnitData.unitMst.silenceResistance){
                // 沈黙
                setSkillCount(Skill4, unit.materiaEffectedUnitData.unitMst.silenceResistance);
    		}else{
                setSkillCount(Skill4, unit.unitMst.silenceResistance);
    		}
    		if(unit.unitMst.darknessResistance != unit.materiaEffectedUnitData.unitMst.darknessResistance){
                // 幻惑
                setSkillCount(Skill5, unit.materiaEffectedUnitData.unitMst.darknessResistance);
    		}else{
                setSkillCount(Skill5, unit.unitMst.darknessResistance);
    		}
    		if(unit.unitMst.curseResistance != unit.materiaEffectedUnitData.unitMst.curseResistance){
                // 呪い
                setSkillCount(Skill6, unit.materiaEffectedUnitData.unitMst.curseResistance);
    		}else{
                setSkillCount(Skill6, unit.unitMst.curseResistance);
    		}
		} else {
            // 毒
            setSkillCount(Skill1, unit.unitMst.poisonResistance);
            // しびれ
            setSkillCount(Skill2, unit.unitMst.paralysisResistance);
            // 魅了
            setSkillCount(Skill3, unit.unitMst.petrifactionResistance);
            // 沈黙
            setSkillCount(Skill4, unit.unitMst.silenceResistance);
            // 幻惑
            setSkillCount(Skill5, unit.unitMst.darknessResistance);
            // 呪い
            setSkillCount(Skill6, unit.unitMst.curseResistance);
		}

		// Experience progress. For example, if the rank table gives 1000 for the current level and
		// 1300 for the next, the gap is 300. With unitExp 1120 the progress is 120, so the bar
		// shows 0.4 and 180 is still needed. Float division does not throw when the gap is 0.
		int nextLevel = unit.unitLevel + 1;
		int nextLevelExp = this.GetExpByRankLevel (unit.unitMst.unitLevelRank, nextLevel);
		int currentLevelExp = this.GetExpByRankLevel (unit.unitMst.unitLevelRank, unit.unitLevel);
		int gapNextLevelExpAndCurrentLevelExp = nextLevelExp - currentLevelExp;
		int dispgapNextLevelExpAndUnitExp = unit.unitExp - currentLevelExp;
		float dispbarRate = (float)dispgapNextLevelExpAndUnitExp / (float)gapNextLevelExpAndCurrentLevelExp;

        // At or above the level cap the bar is full and 0 is needed, whatever the table says.
        if (unit.unitLevel >= (unit.unitStatusMst.defaultMaxLevel + (unit.unitStatusMst.addLevel * unit.limitBreakLevel))) {
            ExpProgressBar.GetComponent<UISlider>().value = 1;
            NeedExpNum.text = string.Format("{0}", (0));
        } else {
            ExpProgressBar.GetComponent<UISlider>().value = dispbarRate;
            NeedExpNum.text = string.Format("{0}", ((gapNextLevelExpAndCurrentLevelExp - dispgapNextLevelExpAndUnitExp)));
        }


		// Picture and model are replaced exactly as in the collection path, and the new model is
		// stored as dotUnit.
		TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", unit.unitMst.img + ".png");
        if(textureModel != null){
            TextureUnit.mainTexture = textureModel.Texture;
        }
		
		foreach( Transform n in TransUnit ) {
			GameObject.Destroy( n.gameObject );
		}		
		GameObject unitObj = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", unit.unitMst.assetName).Assetbundle.mainAsset ) as GameObject;
		unitObj.transform.parent = TransUnit;
		GameObjectUtility.Reset( unitObj );
		
		UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        ums.dotUnit = unitObj;

		// Coming from the evolution effect page, a before/after comparison is built. Each
		// GenerateCell call uses the current cursor and then moves it down, so cells stack in call
		// order. Values that went up are green with an "up_icon" emblem; unchanged or lower values
		// are white.
		string sender = PageRoot.PeekHistory();
		if (sender != null && sender.Contains("evolution_effect_page")) {
			// Both caps use default max + limit-break level × addLevel, so an awakening that
			// raises the default max shows as an increase.
			int beforeNowLevel = ums.unitModelBeforeEvo.unitStatusMst.defaultMaxLevel + ums.unitModelBeforeEvo.limitBreakLevel * ums.unitModelBeforeEvo.unitStatusMst.addLevel;
			int afterNowLevel = ums.unitModel.unitStatusMst.defaultMaxLevel + ums.unitModel.limitBreakLevel * ums.unitModel.unitStatusMst.addLevel;
			GenerateCell(EvolutionStatusPopup, Cell4, cell_offset_x, cell_offset_y, "Lv", String.Format("{0}/{1}", ums.unitModel.unitLevel, afterNowLevel), (beforeNowLevel < afterNowLevel) ? green : white, (beforeNowLevel < afterNowLevel) ? "up_icon" : string.Empty);
			GenerateCell(EvolutionStatusPopup, Cell4, cell_offset_x, cell_offset_y, "HP", String.Format("{0}", ums.unitModel.hp), (ums.unitModelBeforeEvo.hp < ums.unitModel.hp) ? green : white, (ums.unitModelBeforeEvo.hp < ums.unitModel.hp) ? "up_icon" : string.Empty);
			GenerateCell(EvolutionStatusPopup, Cell4, cell_offset_x, cell_offset_y, "コスト", String.Format("{0}", ums.unitModel.unitMst.deckCost), (ums.unitModelBeforeEvo.unitMst.deckCost < ums.unitModel.unitMst.deckCost) ? green : white, (ums.unitModelBeforeEvo.unitMst.deckCost < ums.unitModel.unitMst.deckCost) ? "up_icon" : string.Empty);
			string attackHealTitle = string.Empty;
			if(ums.unitModel.unitMst.battleType == 4){
				attackHealTitle = "回復力";
			}else{
				attackHealTitle = "攻撃力";
			}
			GenerateCell(EvolutionStatusPopup, Cell4, cell_offset_x, cell_offset_y, attackHealTitle, String.Format("{0}", ums.unitModel.attack), (ums.unitModelBeforeEvo.attack < ums.unitModel.attack) ? green : white, (ums.unitModelBeforeEvo.attack < ums.unitModel.attack) ? "up_icon" : string.Empty);
			GenerateCell(EvolutionStatusPopup, Cell4, cell_offset_x, cell_offset_y, "防御力", String.Format("{0}", ums.unitModel.defense), (ums.unitModelBeforeEvo.defense < ums.unitModel.defense) ? green : white, (ums.unitModelBeforeEvo.defense < ums.unitModel.defense) ? "up_icon" : string.Empty);
			// The attribute cell is green when the attribute changed. Its emblem is the
			// attribute's sprite name, and the shine animation turns on for attribute codes above
			// 5.
			GenerateCell(EvolutionStatusPopup, Cell1, cell_offset_x, cell_offset_y, "属性", getEvolutionAttributeJapaneseName(ums.unitModel.unitMst.attribute), (ums.unitModelBeforeEvo.unitMst.attribute != ums.unitModel.unitMst.attribute) ? green : white, getEvolutionAttributeEnglishName(ums.unitModel.unitMst.attribute), (ums.unitModel.unitMst.attribute > 5) ? true : false);
			// Empty value and emblem send GenerateCell into its rarity branch, which lights stars
			// on the cloned cell_5.
			GenerateCell(EvolutionStatusPopup, Cell5, cell_offset_x, cell_offset_y, "レアリティ", String.Empty, String.Empty, String.Empty);
			// The skill cells are green when the skill id changed, not when the text changed.
			GenerateCell(EvolutionStatusPopup, Cell2, cell_offset_x, cell_offset_y, "奥義効果", ums.unitModel.unitMst.esotericSkillMst.statement, (ums.unitModelBeforeEvo.unitMst.esotericSkillMstId != ums.unitModel.unitMst.esotericSkillMstId) ? green : white, String.Empty);
			GenerateCell(EvolutionStatusPopup, Cell2, cell_offset_x, cell_offset_y, "リーダー\nスキル効果", UILabelUtility.ReplaceNewLine(ums.unitModel.unitMst.leaderSkill.statement, "nl"), (ums.unitModelBeforeEvo.unitMst.leaderSkillMstId != ums.unitModel.unitMst.leaderSkillMstId) ? green : white, String.Empty);
			int beforePoisonCount = ums.unitModelBeforeEvo.unitMst.poisonResistance;
			int beforeParalysisCount = ums.unitModelBeforeEvo.unitMst.paralysisResistance;
			int beforePetrifactionCount = ums.unitModelBeforeEvo.unitMst.petrifactionResistance;
			int beforeSilenceCount = ums.unitModelBeforeEvo.unitMst.silenceResistance;
			int beforeDarknessCount = ums.unitModelBeforeEvo.unitMst.darknessResistance;
			int beforeCurseCount = ums.unitModelBeforeEvo.unitMst.curseResistance;
			
			int afterPoisonCount = ums.unitModel.unitMst.poisonResistance;
			int afterParalysisCount = ums.unitModel.unitMst.paralysisResistance;
			int afterPetrifactionCount = ums.unitModel.unitMst.petrifactionResistance;
			int afterSilenceCount = ums.unitModel.unitMst.silenceResistance;
			int afterDarknessCount = ums.unitModel.unitMst.darknessResistance;
			int afterCurseCount = ums.unitModel.unitMst.curseResistance;
			
			// The difference passed as the third argument marks the pips that the evolution added;
			// a difference of 0 resets them to the plain sprite.
			setSkillCount(EvolutionStatusSkill1, afterPoisonCount, afterPoisonCount - beforePoisonCount);
			setSkillCount(EvolutionStatusSkill2, afterParalysisCount, afterParalysisCount - beforeParalysisCount);
			setSkillCount(EvolutionStatusSkill3, afterPetrifactionCount, afterPetrifactionCount - beforePetrifactionCount);
			setSkillCount(EvolutionStatusSkill4, afterSilenceCount, afterSilenceCount - beforeSilenceCount);
			setSkillCount(EvolutionStatusSkill5, afterDarknessCount, afterDarknessCount - beforeDarknessCount);
			setSkillCount(EvolutionStatusSkill6, afterCurseCount, afterCurseCount - beforeCurseCount);
			// The resistance header cell is added last, after the six gauges are set.
			GenerateCell(EvolutionStatusPopup, Cell3, cell_offset_x, cell_offset_y, "耐性", string.Empty, string.Empty, string.Empty);
			
			// The popup takes over input: the background is hidden, events go only to the 2D popup
			// layer and the footer is moved aside. OnEvolutionStatusReturnButtonClicked reverses
			// this.
			SpriteDotBg.SetActive(false);
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
			EvolutionStatusPopup.SetActive(true);
		}
		// Returns early while the comparison popup is active; the popup's return handler calls it
		// again.
		StartTutorialWhenIsNeeded();
	}

	/// <summary>
	/// NGUI colour templates; GenerateCell fills the value into one of them with String.Format.
	/// </summary>
	const string white = "[ffffff]{0}[-]";
	const string green = "[4ac11a]{0}[-]";
    /// <summary>
    /// Cursor where the next comparison cell is placed. GenerateCell lowers the y after each cell
    /// and initEvolutionStatusPopup resets both values.
    /// </summary>
    float cell_offset_x = -297F;
    float cell_offset_y = -190F;

	/// <summary>
	/// Summon popups and the reveal are shown while a unit's view counter is at most this value.
	/// With the default 1, they appear only on the first view.
	/// </summary>
	public int EnablePopupCount = 1;
	
	/// <summary>
	/// Clones the template as a child of the given parent at (x, y) and sets its title. It fills
	/// the value through the colour template, or lights rarity stars for cell_5 when there is no
	/// value, and sets an optional emblem sprite. Finally it lowers the shared y cursor by the
	/// template height minus 5, so the next cell overlaps by 5 units.
	/// </summary>
	void GenerateCell(GameObject perant, GameObject child, float x, float y, string title, string value_after, string after_color, string emblem, bool anime_on = false){
		GameObject obj = GameObjectUtility.AddChild(perant, child);
		obj.SetActive(true);
		// x and y come from the cursor fields at the call site, so cells are placed in call order.
		obj.transform.localPosition = new Vector3(x, y, 0);
		
		GameObject Label_title = obj.transform.FindChild("Label_title").gameObject;
		UILabel label_title = Label_title.GetComponent<UILabel>();
		label_title.text = title;
		// The value is run through the newline replacement before formatting, so multi-line skill
		// texts keep their breaks.
		if(value_after != string.Empty){
			GameObject Label_After_Value = obj.transform.FindChild("Label_After_Value").gameObject;
			UILabel label_after_value = Label_After_Value.GetComponent<UILabel>();
			value_after = UILabelUtility.ReplaceNewLine(value_after, "nl");
			label_after_value.text = String.Format(after_color, value_after);
		} else if (child.name == "cell_5") {
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
			switch(ums.unitModel.unitMst.rarity){
				case 1: // ★6
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
				case 2: // ★5, ★6
					obj.transform.FindChild ("Sprite_star_5").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
				case 3: // ★4, ★5, ★6
					obj.transform.FindChild ("Sprite_star_4").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_5").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
				case 4: // ★3, ★4, ★5, ★6
					obj.transform.FindChild ("Sprite_star_3").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_4").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_5").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
				case 5: // ★2, ★3, ★4, ★5, ★6
					obj.transform.FindChild ("Sprite_star_2").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_3").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_4").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_5").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
				case 6: // ★1, ★2, ★3, ★4, ★5, ★6
					obj.transform.FindChild ("Sprite_star_1").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_2").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_3").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_4").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_5").gameObject.SetActive(true);
					obj.transform.FindChild ("Sprite_star_6").gameObject.SetActive(true);
					break;
			}
		}
		
		// An empty emblem leaves the emblem sprite inactive.
		if(emblem != string.Empty){
			GameObject Sprite_Emblem = obj.transform.FindChild("Sprite_Emblem").gameObject;
			UISprite sprite_emblem = Sprite_Emblem.GetComponent<UISprite>();
			sprite_emblem.spriteName = emblem;
            // The emblem is resized to the atlas sprite's own size, so sprites of different sizes
            // are not stretched.
            UISpriteData sprite_emblem_data = sprite_emblem.GetAtlasSprite();
            sprite_emblem.width = sprite_emblem_data.width;
            sprite_emblem.height = sprite_emblem_data.height;
            
			Sprite_Emblem.SetActive(true);
			// The shine animation is shown only for the attribute cell.
			if(anime_on && child.name == "cell_1"){
				GameObject Shine_Anime = obj.transform.FindChild("Sprite_Emblem/Shine_Anime").gameObject;
				if(Shine_Anime != null){
					Shine_Anime.SetActive(true);
				}
			}
		}
		
		UISprite child_sprite = child.GetComponent<UISprite>();
		// The template's height is used, not the clone's. For a height of 60 the cursor moves from
		// -190 to -245.
		cell_offset_y = cell_offset_y - (child_sprite.height - 5);
	}

    // 新規お披露目演出モードへ移行する準備をするメソッド
    private void OnRichAnimBackgdClickedForNewStory() {
        // Second reveal step: the headline switches to the new-story banner, and the background is
        // rewired so the next tap shows the story explanation.
        RichAnimHeadlineNewUnit.SetActive(false);
        RichAnimHeadlineNewStory.SetActive(true);
        RegistUIButton(
            RichAnimBackgd, 
            "OnRichAnimBackgdClickedForNewStoryDetail",
            UIButtonMessage.Trigger.OnClick, 
            0.5f);
    }

    // 新規お披露目演出モードに入るメソッド
    private void OnRichAnimBackgdClickedForNewStoryDetail() {
        // Third step: the stat block is replaced by the explanation text. The next tap goes to the
        // multi-result flow for the RareX10 summon type and closes the overlay for any other type.
        RichAnimHeadlineNewStory.SetActive(false);
        RichAnimStatus.SetActive(false);
        RichAnimExplain.SetActive (true);
		SummonSelectedModel summonSelectedModel= Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
		if (summonSelectedModel.type == SummonTopPageController.SummonType.RareX10) {
			RegistUIButton(
				RichAnimBackgd, 
				"OnRichAnimBackgdClickedForMulti",
				UIButtonMessage.Trigger.OnClick, 
				0.5f);
		} else {
			RegistUIButton(
				RichAnimBackgd, 
				"OnRichAnimBackgdClickedForClosed",
				UIButtonMessage.Trigger.OnClick, 
				0.5f);

		}
    }

    // multiの演出が終わったときに実行 => 結果一覧に戻る
    private void OnRichAnimBackgdClickedForMulti() {

		// The remaining results form a queue stored in the DataBase. The first entry is shown
		// next, and an empty list returns to the summon top.
		List<UnitSelectedModel> results = Singleton<DataBase>.Instance.GetModel<List<UnitSelectedModel>>();
		
		if (results.Count == 0) {
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
			// The summon top's parameter model is cleared before the page switch; the overlay is
			// hidden and the anchors restored in the switch's callback.
			Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(null);
			Singleton<PageSwitchManager>.Instance.SwitchPage (
				"summon_top_page", 
				PageSwitchManager.Effect.Loading, 
				PageSwitchManager.LoadType.Clean, 
				new SummonTopPagePretask(null, true), 
				() => 
				{
					RichAnimRoot.SetActive(false);
					PageAnchors.Back.SetActive(true);
					PageAnchors.Center.SetActive(true);
					PageAnchors.Left.SetActive(true);
					PageAnchors.Right.SetActive(true);
				});
			return;
		}

		
		// The head of the queue becomes the selection before it is removed, and the page reloads
		// itself for that unit.
		Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(results[0]);
		results.RemoveAt(0);
		

		PageAnchors.Back.SetActive(true);
		PageAnchors.Center.SetActive(true);
		PageAnchors.Left.SetActive(true);
		PageAnchors.Right.SetActive(true);
        Singleton<PageSwitchManager>.Instance.SwitchPage (
            "unit_detail_page", 
            PageSwitchManager.Effect.Loading, 
            PageSwitchManager.LoadType.Clean, 
            new UnitDetailPretask(true), 
            null );
    }

    // 演出なしで出てきた詳細画面を閉じたとき
    private void OnRichAnimBackgdClickedForClosed() {
        // Closes the reveal, restores the page anchors and footer, and if the summon was a limit
        // break may reopen the limit-break popup.
        RichAnimRoot.SetActive (false);
		SpriteDotBg.SetActive(true);

		PageAnchors.Back.SetActive(true);
		PageAnchors.Center.SetActive(true);
		PageAnchors.Left.SetActive(true);
		PageAnchors.Right.SetActive(true);

		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
		// The counter key is the unit object's name when ums.unit is set, otherwise the first
		// summon result's name. A missing key leaves count at 0, which passes the threshold.
		if(SummonResultIsLimitBreak){
			UnitSelectedModel ums = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
    	    SummonResultModel srm = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
    	    int count = 0;
    	    if(ums.unit != null){
    	    	srm.detailButtonClickedCount.TryGetValue(ums.unit.name, out count);
    	    }else{
    	    	srm.detailButtonClickedCount.TryGetValue(srm.summonResultUnitList[0].name, out count);
    	    }
    	    
			// At or under the threshold the popup reopens and the method returns, skipping the
			// tutorial check; the popup's OK handler runs it instead.
			if(count <= EnablePopupCount){
	    		SpriteDotBg.SetActive(false);
	    	    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	    	    PopupObject.SetActive(true);
	    	    return;
	    	}
    	}

		StartTutorialWhenIsNeeded();
    }
    
    /// <summary>
    /// Fills the page and the reveal overlay for a summoned unit from master data. Stats are taken
    /// from limitBreakInfo.afterUnitDetail when the unit merged as a limit break. It then decides
    /// whether to show the limit-break popup and which reveal steps to wire, using per-unit view
    /// counters stored in SummonResultModel.
    /// </summary>
    private void Init(UnitMstModel unit){
        UnitSelectedModel mo_ = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        SummonResultModel srm = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();

		// The limit-break and evolution rows start cleared; the limit-break branch below sets the
		// real level.
		setLimitBreak(0);
		setEvolutionBreak(0);
		RichAnimLabelName.text = String.Format("{0}", unit.name);

		TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", unit.img + ".png");
        if(textureModel != null){
            RichAnimCharImg.mainTexture = textureModel.Texture;
        }
		
		// The explanation is rewritten only when a story quest was found; otherwise the label
		// keeps its previous text.
		if (unit.isFoundQuest == true) {
			RichAnimLabelExplain.text = String.Format (
				"{0}のユニットストーリー『{1}』が『{2}』で発生しました！",
				unit.name,
				unit.questInfo.title,
				unit.questInfo.areaName
			);

		}
        
		// Battle types 1 to 4 map to the same icon names that setType uses; other values keep the
		// old icon.
		switch(unit.battleType){
			case 1: RichAnimSpriteIcon.spriteName = "shortdis";
				break;
			case 2: RichAnimSpriteIcon.spriteName = "middledis";
				break;
			case 3: RichAnimSpriteIcon.spriteName = "longdis";
				break;
			case 4: RichAnimSpriteIcon.spriteName = "healing";
				break;
		}
		
		foreach(GameObject go in RichAnimStarts){
			go.SetActive(false);
		}

		foreach( GameObject rarityBg in RichAnimRarityBgs) {
			rarityBg.SetActive(false);
		}
        
		// Needs at least "rarity" entries in RichAnimStarts; all stars were hidden just above.
		for(int i = 0; i < unit.rarity; i++){
			RichAnimStarts[i].SetActive(true);
		}

		// Rarity 3 lights background 2; any rarity above 5 uses background 4; rarity 0 or below
		// lights none.
		if (unit.rarity > 0) {	
			if( unit.rarity > 5 ) {		
				RichAnimRarityBgs[4].SetActive(true);
			} else {
				RichAnimRarityBgs[unit.rarity - 1].SetActive(true);
			}
		}
        
		// A limit-break result shows the merged unit's state after the merge: level over its cap,
		// HP, cost, attack and defense.
		if(unit.isLimitBreak){
			RichAnimLabelLv.text = String.Format("{0}/{1}", unit.limitBreakInfo.afterUnitDetail.unitLevel, unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + (unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel));
			RichAnimLabelStamina.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.hp);
			RichAnimLabelCost.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.unitMst.deckCost);
			if(unit.limitBreakInfo.afterUnitDetail.unitMst.battleType == 4){
				RichAnimLabelAttackName.text = "回復力";
			}else{
				RichAnimLabelAttackName.text = "攻撃力";
			}
			RichAnimLabelAttack.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.attack);
			RIchAnimLabelDeffense.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.defense);
		}else{
			// A new unit shows level 1 of its default max and the default stats.
			RichAnimLabelLv.text = String.Format("{0}/{1}", 1, unit.unitStatusMst.defaultMaxLevel.ToString());
			RichAnimLabelStamina.text = String.Format("{0}", unit.unitStatusMst.defaultHp.ToString());
			RichAnimLabelCost.text = String.Format("{0}", unit.deckCost.ToString());
			if(unit.battleType == 4){
				RichAnimLabelAttackName.text = "回復力";
			}else{
				RichAnimLabelAttackName.text = "攻撃力";
			}
			RichAnimLabelAttack.text = String.Format("{0}", unit.unitStatusMst.defaultAttack.ToString());
			RIchAnimLabelDeffense.text = String.Format("{0}", unit.unitStatusMst.defaultDefense.ToString());
		}
        
		LabelName.text = unit.name;
		// The main page mirrors the overlay: limit-break results use afterUnitDetail, and progress
		// is computed the same way as for owned units.
		if(unit.isLimitBreak){
			LabelLv.text = String.Format("{0}/{1}", unit.limitBreakInfo.afterUnitDetail.unitLevel, unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + (unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel));
			LabelHp.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.hp);
			LabelCost.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.unitMst.deckCost);
			LabelAtk.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.attack);
			LabelDef.text = String.Format("{0}", unit.limitBreakInfo.afterUnitDetail.defense);
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name.Trim(), "nl");
			LabelSuperSkillLevel.text = string.Format("[4f2b10]{0}[-]", unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelSuperSkillLevel.enabled = true;
			LabelSuperSkillLevel2.text = string.Format("[ffd11b]{0}[-]", unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelSuperSkillLevel2.enabled = true;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name.Trim(), "nl");
			LabelEsotericSkillLevel.text = string.Format("[4f2b10]{0}[-]", unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelEsotericSkillLevel.enabled = true;
			LabelEsotericSkillLevel2.text = string.Format("[ffd11b]{0}[-]", unit.limitBreakInfo.afterUnitDetail.unitEsotericSkillLevel);
			LabelEsotericSkillLevel2.enabled = true;
			// The popup skill level is the merged unit's super skill level.
			PopupLabelSkillLevel.text = UILabelUtility.ReplaceNewLine(unit.limitBreakInfo.afterUnitDetail.unitSuperSkillLevel.ToString(), string.Empty);
			setLimitBreak(unit.limitBreakInfo.afterUnitDetail.limitBreakLevel);

			int nextLevel = unit.limitBreakInfo.afterUnitDetail.unitLevel + 1;
			int nextLevelExp = this.GetExpByRankLevel (unit.unitLevelRank, nextLevel);
			int currentLevelExp = this.GetExpByRankLevel (unit.unitLevelRank, unit.limitBreakInfo.afterUnitDetail.unitLevel);
			int gapNextLevelExpAndCurrentLevelExp = nextLevelExp - currentLevelExp;
			int dispgapNextLevelExpAndUnitExp = unit.limitBreakInfo.afterUnitDetail.unitExp - currentLevelExp;
			float dispbarRate = (float)dispgapNextLevelExpAndUnitExp / (float)gapNextLevelExpAndCurrentLevelExp;
			// Cap = default max + limit-break level × addLevel; at the cap the bar is full and 0
			// is needed.
			if (unit.limitBreakInfo.afterUnitDetail.unitLevel >= (unit.limitBreakInfo.afterUnitDetail.unitStatusMst.defaultMaxLevel + (unit.limitBreakInfo.afterUnitDetail.limitBreakLevel * unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel))) {
				ExpProgressBar.GetComponent<UISlider> ().value = 1;
				NeedExpNum.text = string.Format ("{0}", (0));
			} else {
				ExpProgressBar.GetComponent<UISlider> ().value = dispbarRate;
				NeedExpNum.text = string.Format ("{0}", ((gapNextLevelExpAndCurrentLevelExp - dispgapNextLevelExpAndUnitExp)));
			}
			
		} else if(TutorialManager.IsFirstNormalSummon()){
			LabelLv.text = String.Format("{0}/{1}", 1, unit.unitStatusMst.defaultMaxLevel.ToString());
			LabelHp.text = String.Format("{0}", unit.unitStatusMst.defaultHp.ToString());
			LabelCost.text = String.Format("{0}", unit.deckCost.ToString());
			LabelAtk.text = String.Format("{0}", unit.unitStatusMst.defaultAttack.ToString());
			LabelDef.text = String.Format("{0}", unit.unitStatusMst.defaultDefense.ToString());
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name.Trim(), "nl");
			LabelSuperSkillLevel.text = string.Format("[4f2b10]{0}[-]", "-");
			LabelSuperSkillLevel.enabled = true;
			LabelSuperSkillLevel2.text = string.Format("[ffd11b]{0}[-]", "-");
			LabelSuperSkillLevel2.enabled = true;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name.Trim(), "nl");
			LabelEsotericSkillLevel.text = string.Format("[4f2b10]{0}[-]", "-");
			LabelEsotericSkillLevel.enabled = true;
			LabelEsotericSkillLevel2.text = string.Format("[ffd11b]{0}[-]", "-");
			LabelEsotericSkillLevel2.enabled = true;
			PopupLabelSkillLevel.text = "-";
			setLimitBreak(0);
			ExpProgressBar.GetComponent<UISlider>().value = 0;
		} else {
			LabelLv.text = String.Format("{0}/{1}", 1, unit.unitStatusMst.defaultMaxLevel.ToString());
			LabelHp.text = String.Format("{0}", unit.unitStatusMst.defaultHp.ToString());
			LabelCost.text = String.Format("{0}", unit.deckCost.ToString());
			LabelAtk.text = String.Format("{0}", unit.unitStatusMst.defaultAttack.ToString());
			LabelDef.text = String.Format("{0}", unit.unitStatusMst.defaultDefense.ToString());
			LabelSuperSkillName.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name.Trim(), "nl");
			LabelSuperSkillLevel.text = string.Format("[4f2b10]{0}[-]", "-");
			LabelSuperSkillLevel.enabled = true;
			LabelSuperSkillLevel2.text = string.Format("[ffd11b]{0}[-]", "-");
			LabelSuperSkillLevel2.enabled = true;
			LabelEsotericSkillName.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name.Trim(), "nl");
			LabelEsotericSkillLevel.text = string.Format("[4f2b10]{0}[-]", "-");
			LabelEsotericSkillLevel.enabled = true;
			LabelEsotericSkillLevel2.text = string.Format("[ffd11b]{0}[-]", "-");
			LabelEsotericSkillLevel2.enabled = true;
			PopupLabelSkillLevel.text = "-";
			setLimitBreak(0);

			int nextLevelExp = this.GetExpByRankLevel (unit.unitLevelRank, 2);
			int currentLevelExp = unit.limitBreakInfo.afterUnitDetail.unitExp;

			ExpProgressBar.GetComponent<UISlider> ().value = 0;
			NeedExpNum.text = string.Format ("{0}", ((nextLevelExp - currentLevelExp)));
		}
        
        // 覚醒に必要な情報
		setRareStar(unit.rarity, unit.evolutionLevel > 0 ? true : false);
        // Popup and leader-skill texts are written after the branches, so they apply to every
        // summon case.
        PopupLabelSkill.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.name, string.Empty);
        PopupLabelSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.superSkillMst.statement, "nl");
        PopupLabelUltraSkill.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.name, string.Empty);
        PopupLabelUltraSkillStatement.text = UILabelUtility.ReplaceNewLine(unit.esotericSkillMst.statement, "nl");
        LabelLeaderSkillName.text = UILabelUtility.ReplaceNewLine(unit.leaderSkill.name, string.Empty);
        LabelLeaderSkillExplain.text = UILabelUtility.ReplaceNewLine(unit.leaderSkill.statement, "nl");
        LabelFlavor.text = SetFlavorText(UILabelUtility.ReplaceNewLine(unit.flavorText, "nl"));
        UISprite sprite_4_Profile = GameObject.Find ("Sprite_4_Profile").GetComponent<UISprite>();
        // This overload pads the profile background by 60, where the other Init overloads use 70.
        sprite_4_Profile.height = (int)LabelFlavor.localSize.y + 60;
        
        setType(unit.battleType);
        setAttribute(unit.attribute);
        // 毒
        setSkillCount(Skill1, unit.poisonResistance);
        // しびれ
        setSkillCount(Skill2, unit.paralysisResistance);
        // 魅了
        setSkillCount(Skill3, unit.petrifactionResistance);
        // 沈黙
        setSkillCount(Skill4, unit.silenceResistance);
        // 幻惑
        setSkillCount(Skill5, unit.darknessResistance);
        // 呪い
        setSkillCount(Skill6, unit.curseResistance);
        // A fresh summon is treated as not awakened here, whatever the unit's evolution level.
        setArousal(false);
        
		// clearLevel 0 shows the locked text for any skill that has a name, since a fresh summon
		// has not cleared a story.
		setUnitSkill(1, 0, unit.unitSkill1.name, unit.unitSkill1.statement);
		setUnitSkill(2, 0, unit.unitSkill2.name, unit.unitSkill2.statement);

		textureModel = TextureListModel.GetTextureModel("unit/full", unit.img + ".png");
        if(textureModel != null){
            TextureUnit.mainTexture = textureModel.Texture;
        }
		
		foreach( Transform n in TransUnit ) {
			GameObject.Destroy( n.gameObject );
		}		
		GameObject unitObj = GameObject.Instantiate( AssetbundleListModel.GetAssetbundleModel("lightcharacter", unit.assetName).Assetbundle.mainAsset ) as GameObject;
		unitObj.transform.parent = TransUnit;
		GameObjectUtility.Reset( unitObj );
		

        mo_.dotUnit = unitObj;

		// A limit-break result fills and shows the popup at once and remembers it in PopupObject.
		// The closed-overlay handler may show it again.
		if (unit.isLimitBreak)
        {
            SummonResultIsLimitBreak = true;
            // Renders as "before/4->after/4" with the new level in green; for example, 1 to 2
            // gives "1/4->2/4".
            PopupLimitBreakLimitBreakLevel.text = string.Format("[ffd11b]{0}[-]/4->[4ac11a]{1}[-]/4", unit.limitBreakInfo.beforeUnitDetail.limitBreakLevel, unit.limitBreakInfo.afterUnitDetail.limitBreakLevel);
            PopupLimitBreakMaxLevel.text = string.Format("+{0}", unit.limitBreakInfo.afterUnitDetail.unitStatusMst.addLevel);
            if(unit.limitBreakInfo.afterUnitDetail.unitMst.battleType == 4){
				PopupLimitBreakAttackName.text = "回復力";
			}else{
				PopupLimitBreakAttackName.text = "攻撃力";
			}
			// Gains are shown as after minus before with a plus sign; attack 500 to 540 shows
			// "+40".
			PopupLimitBreakAttack.text = string.Format("+{0}", unit.limitBreakInfo.afterUnitDetail.attack - unit.limitBreakInfo.beforeUnitDetail.attack);
            PopupLimitBreakDefence.text = string.Format("+{0}", unit.limitBreakInfo.afterUnitDetail.defense - unit.limitBreakInfo.beforeUnitDetail.defense);
            PopupLimitBreakHp.text = string.Format("+{0}", unit.limitBreakInfo.afterUnitDetail.hp - unit.limitBreakInfo.beforeUnitDetail.hp);
            PopupLimitBreakGp.text = string.Format("{0}", unit.limitBreakInfo.price.unitGrowthPoint);
            PopupLimitBreakGold.text = string.Format("{0}", unit.limitBreakInfo.price.virtualMoney);
            PopupLimitBreakMedal.text = string.Format("{0}", unit.limitBreakInfo.price.medal);
            // The popup's unit icon is built from the same master model and marked as not sold.
            UnitBaseController ubc = PopupLimitBreakUnitBase.GetComponent<UnitBaseController>();
            ubc.UnitMstModel = unit;
            ubc.isSold = false;
            ubc.Init();
            PopupObject = PopupLimitbreak;
            PopupObject.SetActive(true);
        }
        // With more than one summon result, limit-break popups are counted per unit under
        // senderObjectName, or under the first result's name when that is null.
        if (srm.summonResultUnitList.Length > 1)
        {
        	if(SummonResultIsLimitBreak){
	        	int count = 0;
	        	string str = string.Empty;
				if(mo_.senderObjectName != null){
					str = mo_.senderObjectName;
				}else{
					str = srm.summonResultUnitList[0].name;
				}

				if(!srm.detailButtonClickedCount.ContainsKey(str)){
					srm.detailButtonClickedCount.Add(str, 0);
				}
				// The count is raised before the check: the first view gives 1, which passes a
				// threshold of 1, so the popup is shown and the method returns.
				srm.detailButtonClickedCount[str]++;
				Singleton<DataBase>.Instance.SetModel<SummonResultModel>(srm);

				srm.detailButtonClickedCount.TryGetValue(str, out count);
				if(count <= EnablePopupCount){
		    	    SpriteDotBg.SetActive(false);
		    	    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		    	    PopupObject.SetActive(true);
		    	    return;
	    	    }
			}

				// Past the popup check, the background and explanation start hidden.
				SpriteDotBg.SetActive(false);
				RichAnimExplain.SetActive (false);

			SummonSelectedModel ssm = Singleton<DataBase>.Instance.GetModel<SummonSelectedModel>();
			// For types other than NormalX10, a new unit not opened from the summon list gets the
			// reveal. It goes through the story steps when a quest was found and straight to the
			// next queued result otherwise. Any other unit gets a background wired to close and no
			// overlay.
			if (ssm.type != SummonTopPageController.SummonType.NormalX10) {
                if (unit.isNew && !mo_.fromSummon && unit.isFoundQuest) {

					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

                    RegistUIButton(
                        RichAnimBackgd, 
                        "OnRichAnimBackgdClickedForNewStory",
                        UIButtonMessage.Trigger.OnClick, 
                        0.5f);
                    RichAnimHeadlineNewUnit.SetActive(true);
                    RichAnimStatus.SetActive(true);
                    RichAnimRoot.SetActive(true);
					PageAnchors.Back.SetActive(false);
					PageAnchors.Center.SetActive(false);
					PageAnchors.Left.SetActive(false);
					PageAnchors.Right.SetActive(false);

                    return;

                } else if (unit.isNew && !mo_.fromSummon) {
					// New unit with no story: a tap on the background goes straight to the next
					// queued result.
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

                    RegistUIButton(
                        RichAnimBackgd, 
                        "OnRichAnimBackgdClickedForMulti",
                        UIButtonMessage.Trigger.OnClick, 
                        0.5f);
                    RichAnimHeadlineNewUnit.SetActive(true);
                    RichAnimStatus.SetActive(true);
                    RichAnimRoot.SetActive(true);
					PageAnchors.Back.SetActive(false);
					PageAnchors.Center.SetActive(false);
					PageAnchors.Left.SetActive(false);
					PageAnchors.Right.SetActive(false);

                    return;
                }

				// Not new or opened from the list: no reveal is shown, and the background handler
				// is set to the close step.
				RegistUIButton(
					RichAnimBackgd, 
					"OnRichAnimBackgdClickedForClosed",
					UIButtonMessage.Trigger.OnClick, 
					0.5f);
                RichAnimRoot.SetActive(false);
				SpriteDotBg.SetActive(true);
				PageAnchors.Back.SetActive(true);
				PageAnchors.Center.SetActive(true);
				PageAnchors.Left.SetActive(true);
				PageAnchors.Right.SetActive(true);
                return;
            }else{
            	// NormalX10 gets no reveal at all; the method falls through to the tutorial check.
            	SpriteDotBg.SetActive(true);
            }
        } else {

			// A single result counts its reveals per unit name in richAnimLookedCount. The first
			// view stores 1, which is within the default threshold.
			int count = 0;
			if (!srm.richAnimLookedCount.ContainsKey (mo_.unitMstModel.name)) {
					srm.richAnimLookedCount.Add (mo_.unitMstModel.name, count);
			} else {
					srm.richAnimLookedCount.TryGetValue (mo_.unitMstModel.name, out count);
			}
			// The pre-increment stores the count for this view; a missing key starts from the 0
			// added just above.
			srm.richAnimLookedCount [mo_.unitMstModel.name] = ++count;
            Singleton<DataBase>.Instance.SetModel<SummonResultModel>(srm);
	        // Within the threshold, a new unit with a story gets the full story sequence. A new
	        // unit without one gets a reveal that closes on tap, and an old unit gets no overlay.
	        if(count <= EnablePopupCount){
	    	    SpriteDotBg.SetActive(false);
	    	    RichAnimExplain.SetActive (false);

                if (unit.isNew && unit.isFoundQuest) {
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

                    RegistUIButton(
                        RichAnimBackgd, 
                        "OnRichAnimBackgdClickedForNewStory",
                        UIButtonMessage.Trigger.OnClick, 
                        0.5f);
                    RichAnimHeadlineNewUnit.SetActive(true);
                    RichAnimStatus.SetActive(true);
                    RichAnimRoot.SetActive(true);
					PageAnchors.Back.SetActive(false);
					PageAnchors.Center.SetActive(false);
					PageAnchors.Left.SetActive(false);
					PageAnchors.Right.SetActive(false);
                } else if (unit.isNew) {
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

                    RegistUIButton(
                        RichAnimBackgd, 
                        "OnRichAnimBackgdClickedForClosed",
                        UIButtonMessage.Trigger.OnClick, 
                        0.5f);
                    RichAnimHeadlineNewUnit.SetActive(true);
                    RichAnimStatus.SetActive(true);
                    RichAnimRoot.SetActive(true);
					PageAnchors.Back.SetActive(false);
					PageAnchors.Center.SetActive(false);
					PageAnchors.Left.SetActive(false);
					PageAnchors.Right.SetActive(false);
                } else {

    				RegistUIButton(
    					RichAnimBackgd, 
    					"OnRichAnimBackgdClickedForClosed",
    					UIButtonMessage.Trigger.OnClick, 
    					0.5f);
                    RichAnimHeadlineNewUnit.SetActive(false);
                    RichAnimStatus.SetActive(false);
                    RichAnimRoot.SetActive(false);
                    SpriteDotBg.SetActive(true);
					PageAnchors.Back.SetActive(true);
					PageAnchors.Center.SetActive(true);
					PageAnchors.Left.SetActive(true);
					PageAnchors.Right.SetActive(true);
                }
                // Every branch within the threshold returns before the tutorial check; that check
                // runs only once the counter has passed the threshold.
                return;
    		}
        }

		StartTutorialWhenIsNeeded();
    }
    
    /// <summary>
    /// Battle types 1 to 4 each set an icon and type label. Type 4 also renames the attack label to
    /// the healing one. Any other value leaves the previous display.
    /// </summary>
    private void setType(int type){
        switch(type){
			case 1: SpriteType.spriteName = "shortdis";
                    LabelType.text = "近接";
                    LabelAtkName.text = "攻撃力";
				break;
			case 2: SpriteType.spriteName = "middledis";
                    LabelType.text = "遠隔";
                    LabelAtkName.text = "攻撃力";
				break;
			case 3: SpriteType.spriteName = "longdis";
                    LabelType.text = "魔法";
                    LabelAtkName.text = "攻撃力";
				break;
			case 4: SpriteType.spriteName = "healing";
                    LabelType.text = "回復";
                    LabelAtkName.text = "回復力";
				break;
        }
    }
    
    /// <summary>
    /// Codes 1 to 5 are the basic attributes without the shine animation, and 6 to 10 are the "hi_"
    /// attributes with it. Any other value changes nothing, including the shine state.
    /// </summary>
    private void setAttribute(int attr){
        switch(attr){
			case 1: SpriteAttr.spriteName = "fire";
                    LabelAttribute.text = "火属性";
                    ShineAnime.SetActive (false);
				break;
			case 2: SpriteAttr.spriteName = "water";
                    LabelAttribute.text = "水属性";
                    ShineAnime.SetActive (false);
				break;
			case 3: SpriteAttr.spriteName = "wind";
                    LabelAttribute.text = "風属性";
                    ShineAnime.SetActive (false);
				break;
			case 4: SpriteAttr.spriteName = "light";
                    LabelAttribute.text = "光属性";
                    ShineAnime.SetActive (false);
				break;
			case 5: SpriteAttr.spriteName = "dark";
                    LabelAttribute.text = "闇属性";
                    ShineAnime.SetActive (false);
				break;
			case 6: SpriteAttr.spriteName = "hi_fire";
                LabelAttribute.text = "焔属性";
                ShineAnime.SetActive (true);
				break;
			case 7: SpriteAttr.spriteName = "hi_water";
                LabelAttribute.text = "零属性";
                ShineAnime.SetActive (true);
				break;
			case 8: SpriteAttr.spriteName = "hi_wind";
                LabelAttribute.text = "嵐属性";
                ShineAnime.SetActive (true);
				break;
			case 9: SpriteAttr.spriteName = "hi_light";
                LabelAttribute.text = "天属性";
                ShineAnime.SetActive (true);
				break;
			case 10: SpriteAttr.spriteName = "hi_dark";
                LabelAttribute.text = "獄属性";
                ShineAnime.SetActive (true);
				break;
			default:
				break;
        }
    }
    /// <summary>
    /// Same codes as setAttribute, returning only the label text; unknown codes give an empty
    /// string.
    /// </summary>
    string getEvolutionAttributeJapaneseName(int attr){
    	string evoAttr = string.Empty;
        switch(attr){
			case 1:
                evoAttr = "火属性";
				break;
			case 2: 
                evoAttr = "水属性";
				break;
			case 3: 
                evoAttr = "風属性";
				break;
			case 4:
                evoAttr = "光属性";
				break;
			case 5:
                evoAttr = "闇属性";
				break;
			case 6:
                evoAttr = "焔属性";
				break;
			case 7:
                evoAttr = "零属性";
				break;
			case 8:
                evoAttr = "嵐属性";
				break;
			case 9:
                evoAttr = "天属性";
				break;
			case 10:
                evoAttr = "獄属性";
				break;
        }
        return evoAttr;
    }
    /// <summary>
    /// Returns the attribute sprite name for codes 1 to 10. An unknown code gives an empty string,
    /// which leaves GenerateCell's emblem hidden.
    /// </summary>
    string getEvolutionAttributeEnglishName(int attr){
    	string evoAttr = string.Empty;
        switch(attr){
			case 1:
                evoAttr = "fire";
				break;
			case 2: 
                evoAttr = "water";
				break;
			case 3: 
                evoAttr = "wind";
				break;
			case 4:
                evoAttr = "light";
				break;
			case 5:
                evoAttr = "dark";
				break;
			case 6:
                evoAttr = "hi_fire";
				break;
			case 7:
                evoAttr = "hi_water";
				break;
			case 8:
                evoAttr = "hi_wind";
				break;
			case 9:
                evoAttr = "hi_light";
				break;
			case 10:
                evoAttr = "hi_dark";
				break;
        }
        return evoAttr;
    }

    private void setRareStar(int rarity, bool afterEvolution){  // ★1=6
        // Hidden stars also get the sprite swap, so the whole row changes together when the
        // awakening flag changes.
        for(int i = 0, length = RareStar.Length; i < length; i++){
            if(i < rarity){
                RareStar[i].SetActive(true);
            }else{
                RareStar[i].SetActive(false);
            }
            if(afterEvolution){
        	    RareStar[i].GetComponent<UISprite>().spriteName = "icon_star_g";
        	}else{
        	    RareStar[i].GetComponent<UISprite>().spriteName = "icon_star_s";
        	}
        }
    }

    /// <summary>
    /// Maps resistance value num to visible pips: 0 shows none, 1 shows one, 3 two, 5 three and 7
    /// four. Other values leave visibility as it was. A difference of 0 resets all pips to the
    /// plain sprite. A positive difference marks pips from the highest shown one downward, one pip
    /// per 2 points. For example, num 5 with difference 3 shows three pips and marks pips 2 and 1.
    /// </summary>
    private void setSkillCount(GameObject SkillObj, int num, int diffNum = 0){
    	// With a nonzero difference the sprites are not reset first, so marks from an earlier call
    	// stay unless overwritten.
    	if(diffNum == 0){
    		SkillObj.transform.FindChild ("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
    		SkillObj.transform.FindChild ("1").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
    		SkillObj.transform.FindChild ("2").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
    		SkillObj.transform.FindChild ("3").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal";
    	}
        switch(num){
        case 0:
            SkillObj.transform.FindChild ("0").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("1").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("2").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("3").gameObject.SetActive(false);
            break;
        case 1:
            SkillObj.transform.FindChild ("0").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("1").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("2").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("3").gameObject.SetActive(false);
            if(diffNum >= 1){
                SkillObj.transform.FindChild ("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            break;
        case 3:
            SkillObj.transform.FindChild ("0").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("1").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("2").gameObject.SetActive(false);
            SkillObj.transform.FindChild ("3").gameObject.SetActive(false);
    		
            if(diffNum >= 1){
                SkillObj.transform.FindChild ("1").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 3){
                SkillObj.transform.FindChild ("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            break;
        case 5:
            SkillObj.transform.FindChild ("0").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("1").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("2").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("3").gameObject.SetActive(false);
            if(diffNum >= 1){
                SkillObj.transform.FindChild ("2").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 3){
                SkillObj.transform.FindChild ("1").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 5){
                SkillObj.transform.FindChild ("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            break;
        case 7:
            SkillObj.transform.FindChild ("0").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("1").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("2").gameObject.SetActive(true);
            SkillObj.transform.FindChild ("3").gameObject.SetActive(true);
            if(diffNum >= 1){
                SkillObj.transform.FindChild ("3").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 3){
                SkillObj.transform.FindChild ("2").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 5){
                SkillObj.transform.FindChild ("1").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
    		}
            if(diffNum >= 7){
                SkillObj.transform.FindChild ("0").gameObject.GetComponent<UISprite>().spriteName = "gauge_abnormal_after";
            }
            break;
        }
    }
    
    private void setArousal(bool b){
        if(b){
        	SpriteEvolution.spriteName = "btn_sq";
        }else{
        	SpriteEvolution.spriteName = "btn_sq";
        }
    }
    
    /// <summary>
    /// Shows the first "level" icons; level 2 with four icons shows two. Values above the array
    /// length show all of them.
    /// </summary>
    private void setLimitBreak(int level){
        for(int i = 0, length = LimitBreak.Length; i < length; i++){
            if(i < level){
                LimitBreak[i].SetActive(true);
            }else{
                LimitBreak[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same rule as setLimitBreak, applied to the evolution row.
    /// </summary>
    private void setEvolutionBreak(int level){
        for(int i = 0, length = EvolutionBreak.Length; i < length; i++){
            if(i < level){
                EvolutionBreak[i].SetActive(true);
            }else{
                EvolutionBreak[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills unit skill row 1 or 2; any other idx changes nothing. An empty skill name shows the
    /// "なし" text and a dash. Otherwise clearLevel 0 shows the locked text and the unlock hint, and
    /// any other value shows the name and the statement with newline markers replaced.
    /// </summary>
    private void setUnitSkill(int idx, int clearLevel, string skill, string skill_statement = ""){
    	string SKILLNONAME = "なし";
    	string SKILLNOSETUMEI = "-";
    	string SKILLSTORYNOKAKUTOKU = "未獲得";
    	string SKILLSTORYKAIHOUJOUKEN = "ユニットストーリーをクリアで解放";
        switch(idx){
        case 1:
            if (skill == string.Empty){
                LabelUnitSkill1Name.text = SKILLNONAME;
                LabelUnitSkill1Explain.text = SKILLNOSETUMEI;
            }else if(clearLevel == 0){
                LabelUnitSkill1Name.text = SKILLSTORYNOKAKUTOKU;
                LabelUnitSkill1Explain.text = SKILLSTORYKAIHOUJOUKEN;
            }else{
	            LabelUnitSkill1Name.text = skill;
    	        LabelUnitSkill1Explain.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
            }
            break;
        case 2:
            if (skill == string.Empty){
                LabelUnitSkill2Name.text = SKILLNONAME;
                LabelUnitSkill2Explain.text = SKILLNOSETUMEI;
            }else if(clearLevel == 0){
                LabelUnitSkill2Name.text = SKILLSTORYNOKAKUTOKU;
                LabelUnitSkill2Explain.text = SKILLSTORYKAIHOUJOUKEN;
            }else{
	            LabelUnitSkill2Name.text = skill;
    	        LabelUnitSkill2Explain.text = UILabelUtility.ReplaceNewLine(skill_statement.Trim(), "nl");
            }
            break;
        }
    }
	/// <summary>
	/// Opens the full-screen image page for the selected unit behind the double-tap guard. It
	/// strips repeated image_page history entries first, since each return from that page pushes
	/// another one.
	/// </summary>
	public void OnFullScreenButtonClicked(){
		FixPageRootStack();
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;

		// Tells the image page to take its picture from the selected-unit model.
		ImagePageController.dataType = ImagePageController.DataType.UnitSelected;

    Singleton<PageSwitchManager>.Instance.SwitchPage("image_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null, null);
  }
	/// <summary>
	/// Plays a unit story. The quest id is the button's object name, set by initStoryButtonAround.
	/// OnReceiveSerifList stores the dialogue when the response arrives, and
	/// OnReceiveSerifListFinish runs when the connection finishes.
	/// </summary>
	public void OnStoryButtonClicked(GameObject Sender){
		if(NGUICamera.GetComponent<UICamera>().eventReceiverMask == 1<<Config.LAYER_NONE){
			return;
		}
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_NONE;
		string QuestID = Sender.name;
		// The quest id is appended to the query string as it stands.
		string Path = "/quest/getQuestSerif?quest_id=" + QuestID;
		MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<SerifListRes>(Path, OnReceiveSerifList);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(API, OnReceiveSerifListFinish,PageSwitchManager.Effect.None);
	}

	/// <summary>
	/// Stores the dialogue list. An empty list reopens input and the footer, since no page switch
	/// will follow.
	/// </summary>
	private void OnReceiveSerifList(SerifListRes res)
	{
		Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
		if(res.serifList.serifList.Length > 0){
			// ユニットストーリーを表示
			IsShowUnitStoryConversation = true;
		}else{
			// 表示するユニットストーリーがなかったため非表示
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			IsShowUnitStoryConversation = false;
		}
	}

	/// <summary>
	/// Switches to the conversation page only when there are lines; otherwise the page stays, with
	/// input already reopened.
	/// </summary>
	private void OnReceiveSerifListFinish()
	{
		SerifListModel serifMsg = Singleton<DataBase>.Instance.GetModel<SerifListModel>();

		if(serifMsg.serifList.Length > 0){
	    	Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new ConversationPagePretask(), null);
		}
	}
    /// <summary>
    /// Looks up the cumulative experience for a rank and level in the stored level table; it
    /// returns 0 when that table is not stored.
    /// </summary>
    private int GetExpByRankLevel(int rank, int level)
    {
        LevelMstListModel levelMstListModel = Singleton<DataBase>.Instance.GetModel<LevelMstListModel>();
        if (levelMstListModel != null) {
          return levelMstListModel.GetExpByRankLevel(rank, level);
        }
        
        return 0;
    }
        
    /// <summary>
    /// Fills the notice with the unit name and the old and new cost in red, with line breaks from
    /// Environment.NewLine, and blocks page input until OnCostOverReturnClicked.
    /// </summary>
    private void ShowCostOverWindow(PartyCostOverModel pcom, string unit_name) {
        CostOverLabel.text = string.Format("{0}は覚醒により、{1}コストが[ff0000]{2}[-]から[ff0000]{3}[-]に上昇しました。{4}パーティコストをオーバーしたため、{5}パーティから外れました。"
                                           , unit_name, Environment.NewLine, pcom.beforeCost, pcom.afterCost, Environment.NewLine, Environment.NewLine);

        PopupCostOver.SetActive(true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
    }

    /// <summary>
    /// Closes the notice. Input stays blocked during the first-evolution-end tutorial, which keeps
    /// control until its conversation opens.
    /// </summary>
    public void OnCostOverReturnClicked()
    {
        PopupCostOver.SetActive(false);

        if (TutorialManager.IsFirstEvolutionEnd() == false) {
          NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

	/// <summary>
	/// Closes the warning and restores input and the footer layer.
	/// </summary>
	public void OnPopupWarnCanNotLimitBreakBackButtionClicked()
	{

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		PopupWarnCanNotLimitBreak.SetActive(false);
	}

    /// <summary>
    /// Changes nothing while the sale button is inactive; in book mode OnEnable leaves it inactive.
    /// </summary>
    private void activateSaleButton() {
        if(SaleButton.activeSelf) {
            SaleButton.collider.enabled = true;
            SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
            SaleLabel.GetComponentInChildren<UIGradientLabel>().color = Color.white;
        }
    }
    
    /// <summary>
    /// Greys out and disables the sale button when it is active; an inactive button is left alone.
    /// </summary>
    private void deactivateSaleButton() {
        if(SaleButton.activeSelf) {
            SaleButton.collider.enabled = false;
            SaleButton.GetComponentInChildren<UISprite>().color = Color.gray;
            SaleLabel.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
        }
    }

    /// <summary>
    /// Prepares the sale window for a summoned unit. Selling is disabled for limit-break merges,
    /// presents, and units whose unitDataId is 0. OnReceiveUnitListInfo sets that id to 0 after a
    /// sale, so a sold result cannot be sold twice. A limit-break merge uses the merged unit's id
    /// and price instead.
    /// </summary>
    private void setSellInfo(UnitMstModel unit) {
        if(unit.isLimitBreak || unit.isPresent || unit.sellInfo.unitDataId == 0){
            deactivateSaleButton();
        }

        if(unit.isLimitBreak){
            SaleWindow.unitId = unit.limitBreakInfo.afterUnitDetail.unitDataId;
            SaleWindow.LabelGold.text = string.Format("獲得ゴールド[0b7a02]{0}[-]G", unit.limitBreakInfo.price.virtualMoney);
            SaleWindow.LabelMedal.text = string.Format("獲得メダル[0b7a02]{0}[-]枚", unit.limitBreakInfo.price.medal);
            SaleWindow.LabelPoint.text = string.Format("獲得強化Pt[0b7a02]{0}[-]Pt", unit.limitBreakInfo.price.unitGrowthPoint);
        }else{
            SaleWindow.unitId = unit.sellInfo.unitDataId;
            SaleWindow.LabelGold.text = string.Format("獲得ゴールド[0b7a02]{0}[-]G", unit.sellInfo.price.virtualMoney);
            SaleWindow.LabelMedal.text = string.Format("獲得メダル[0b7a02]{0}[-]枚", unit.sellInfo.price.medal);
            SaleWindow.LabelPoint.text = string.Format("獲得強化Pt[0b7a02]{0}[-]Pt", unit.sellInfo.price.unitGrowthPoint);
        }
        
        // The window's three buttons are wired again on each Init.
        RegistUIButton(
            SaleWindow.SaleButton,
            "OnSaleWindowGroupSaleButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
        
        RegistUIButton(
            SaleWindow.CancelButton,
            "OnSaleWindowGroupCancelButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
        
        RegistUIButton(
            SaleWindow.BackButton,
            "OnSaleWindowGroupBackButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
    }

    /// <summary>
    /// Owned units cannot be sold while they are the leader, in a party, or flagged majorCharacter
    /// == 1. The window is still filled so its labels stay current.
    /// </summary>
    private void setSellInfo(UnitSimpleModel unit) {
        if(unit.isLeader == 1 || unit.includeParty || unit.unitMst.majorCharacter == 1){
            deactivateSaleButton();
        }
        SaleWindow.unitId = unit.unitDataId;
        SaleWindow.LabelGold.text = string.Format("獲得ゴールド[0b7a02]{0}[-]G", unit.sellInfo.virtualMoney);
        SaleWindow.LabelMedal.text = string.Format("獲得メダル[0b7a02]{0}[-]枚", unit.sellInfo.medal);
        SaleWindow.LabelPoint.text = string.Format("獲得強化Pt[0b7a02]{0}[-]Pt", unit.sellInfo.unitGrowthPoint);
        
        RegistUIButton(
            SaleWindow.SaleButton,
            "OnSaleWindowGroupSaleButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
        
        RegistUIButton(
            SaleWindow.CancelButton,
            "OnSaleWindowGroupCancelButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
        
        RegistUIButton(
            SaleWindow.BackButton,
            "OnSaleWindowGroupBackButtonClicked",
            UIButtonMessage.Trigger.OnClick,
            0.5f
        );
    }

    /// <summary>
    /// Disables the window's buttons until the response arrives, then sends the stored unit id to
    /// the sell endpoint; OnReceiveUnitSellResult handles the reply.
    /// </summary>
    public void OnSaleWindowGroupSaleButtonClicked() {
        SaleWindow.SaleButton.collider.enabled = false;
        SaleWindow.CancelButton.collider.enabled = false;
        MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<UnitSellResultRes>(string.Format("/unit/sell_unit?unit_data_ids={0}", SaleWindow.unitId), OnReceiveUnitSellResult);
        Singleton<APIManager>.Instance.StartConnection(API);
    }

    /// <summary>
    /// Closes the sale window and gives input and the footer back to the page.
    /// </summary>
    public void OnSaleWindowGroupCancelButtonClicked() {
        SaleWindow.Window.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Closes the sale confirmation and leaves the page through the normal return path, since the
    /// unit shown no longer exists.
    /// </summary>
    public void OnSaleWindowGroupBackButtonClicked() {
        SaleWindow.ConfirmationWindow.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		OnReturnButtonClicked();
    }

    /// <summary>
    /// On success it stores the result, adds the returned gold, medals and growth points to the
    /// user data, closes the window and requests the owned unit list. On failure it logs and
    /// re-enables the window's buttons so the sale can be tried again.
    /// </summary>
    private void OnReceiveUnitSellResult(UnitSellResultRes res)
    {
        if(res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<UnitSellResultModel>(res.sellUnit);

            // ユーザのお金情報を更新
            UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            // The shared user totals gain the amounts the server returned for the sale.
            userData.virtualMoney += res.sellUnit.sellResult.virtualMoney;
            userData.medal += res.sellUnit.sellResult.medal;
            userData.unitGrowthPoint += res.sellUnit.sellResult.unitGrowthPoint;
            SaleWindow.Window.SetActive(false);

            // 所持ユニットリストを取得
            UnitSellResultModel model = Singleton<DataBase>.Instance.GetModel<UnitSellResultModel>();
            // Reads back the model stored just above; the unit list request is sent only when it
            // is present.
            if( model != null )
            {
                MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<UnitListRes>("/unit/get_unit_list", OnReceiveUnitListInfo);
                Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);
            }
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            SaleWindow.SaleButton.collider.enabled = true;
            SaleWindow.CancelButton.collider.enabled = true;
        }
    }

    /// <summary>
    /// Stores the fresh unit list and marks it as not needing another fetch. It clears the sale id
    /// on any matching summon result, then shows the sale confirmation.
    /// </summary>
    private void OnReceiveUnitListInfo(UnitListRes res)
    {
        if(res.header.IsSuccess()) {
            res.unitList.needGetApi = false;
            Singleton<DataBase>.Instance.SetModel<UnitListModel>(res.unitList);
            
            // ガチャ結果のユニットが売却された時、リザルト内のセルの売却表示を消す
            SummonResultModel srModel = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
            if(srModel != null) {
                foreach(UnitMstModel n in srModel.summonResultUnitList){
                    // Matches on the id held by the sale window; setting it to 0 makes setSellInfo
                    // disable selling for that result.
                    if(n.sellInfo.unitDataId == SaleWindow.unitId){
                        n.sellInfo.unitDataId = 0;
                    }
                }
            }
            
            SaleWindow.ConfirmationWindow.SetActive(true);
            
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

	/// <summary>
	/// Pops every consecutive "image_page" entry from the top of the history, so the sender checks
	/// see the page underneath.
	/// </summary>
	private void FixPageRootStack(){

		while (PageRoot.PeekHistory() == "image_page") {
			PageRoot.PopHistory();
		}

	}

    /// <summary>
    /// The four page anchor roots; they are hidden while the summon reveal overlay covers the
    /// screen and shown again when it closes.
    /// </summary>
    [System.Serializable]
    public class PageAnchor {
        public GameObject Back;
        public GameObject Right;
        public GameObject Left;
        public GameObject Center;
    }

    /// <summary>
    /// References for the sale window and its confirmation step.
    /// </summary>
    [System.Serializable]
    public class SaleWindowGroup { 
        public GameObject Window;
        public GameObject ConfirmationWindow;
        public UILabel LabelMedal;
        public UILabel LabelGold;
        public UILabel LabelPoint;
        public GameObject SaleButton;
        public GameObject CancelButton;
        public GameObject BackButton;
        
        /// <summary>
        /// Set by setSellInfo and read by the sale request and the post-sale cleanup; hidden in the
        /// inspector because code sets it.
        /// </summary>
        [HideInInspector]
        public int unitId;
    }
	public PageAnchor PageAnchors;

    public SaleWindowGroup SaleWindow;

    #endregion
}
