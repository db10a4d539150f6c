/*
 * Drives a bottom navigation bar and its three pop-up submenus (quest, unit, other), turning
 * per-button flags in FooterMenuRuntimeModel into bound or greyed buttons and routing each click
 * to a page switch. Quest, Unit and Other footer clicks go through SwitchPageTask,
 * SetFooterButtonStatus and showSubMenuAnimation to open the matching submenu. Most other clicks
 * store a delegate in switchPageAction and call switchPage, which may first save pending party
 * edits on the server and then runs the delegate, which acts after PageSwitchWait.
 * FooterMenuRuntimeModel holds the shared state (current and default type, which bars are shown),
 * and sendButton carries the clicked button into those delayed callbacks. While a submenu is open,
 * FreezeAll raises an effect camera just below the NGUI camera.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FooterMenuPageController : UIControllerBase
{
    /// <summary>
    /// Serializable so the three coordinates can be set in the Inspector; each use copies x, y and
    /// z into a new Vector3 and assigns it to transform.position, so the values are world-space
    /// positions, not local ones.
    /// </summary>
    [System.Serializable]
    public class FooterPosition
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// Awake turns off its multi-touch, and FreezeAll shifts its camera depth by 10 so the effect
    /// camera can sit one step below it.
    /// </summary>
    public UICamera NGUICamera = null;

    // Button groups
    public GameObject FooterButtonGroup = null;
    /// <summary>
    /// The three submenu groups are activated by showSubMenuAnimation for the matching CurrentType
    /// and deactivated by footerButtonDisable or FooterButtonAllDisable.
    /// </summary>
    public GameObject QuestButtonGroup = null;
    public GameObject UnitButtonGroup = null;
    public GameObject OtherButtonGroup = null;

    // Footer button
    public GameObject[] FooterButtonArray = null;
    public GameObject HomeButtonBubble = null;
    public GameObject QuestButtonBubble = null;
    public GameObject UnitButtonBubble = null;
    public GameObject SummonButtonBubble = null;
    public GameObject ShopButtonBubble = null;
    public GameObject OtherButtonBubble = null;
    /// <summary>
    /// FooterMenuBottomButtonsAppear activates it and every page-switch delegate deactivates it;
    /// InactiveCameraAll searches its parent for UI cameras, so it is expected to sit under a
    /// parent in the hierarchy.
    /// </summary>
    public GameObject PrefabRoot = null;
    /// <summary>
    /// Seconds that each switch delegate and OnCloseButtonClicked wait before acting, which leaves
    /// time for the close animations started by SwitchPageTask; switchAreaPage uses its own fixed
    /// 0.2 instead.
    /// </summary>
    public float PageSwitchWait = 0.2f;
    /// <summary>
    /// Found by type in Start when the Inspector leaves it empty; if no NetUIController exists it
    /// stays null, and then Help does nothing and the summon webview handling in the open and close
    /// callbacks is skipped.
    /// </summary>
    private NetUIController netUICon = null;

    // Unit submenu button
    public GameObject[] UnitButtonArray = null;

    // Quest submenu button
    public GameObject[] QuestButtonArray = null;
    public GameObject QuestUpperButtonGroup = null;
    public GameObject QuestMiddleButtonGroup = null;
    /// <summary>
    /// Template cloned under QuestGrid once per active field by InitFieldIcon.
    /// </summary>
    public GameObject WorldIconBase = null;
    public GameObject[] WorldIconArray = null;
    public GameObject QuestLeftArrow = null;
    public GameObject QuestRightArrow = null;
    /// <summary>
    /// Parent of the generated world icons; its own parent must carry the SelectorPanel that
    /// scrollQuestIcon drives, and its child count sets the wrap-around range.
    /// </summary>
    public GameObject QuestGrid = null;

    // Other submenu button
    public GameObject[] OtherButtonArray = null;
    /// <summary>
    /// These three widgets get their sprite and text from IsInviteEnabled each time
    /// SetOtherSubMenuButtonStatus runs, so the Serial and Invite buttons show labels that match
    /// the pages switchQtherSubMenu opens for them.
    /// </summary>
    public UISprite OtherButtonInviteIcon = null;
    public UILabel OtherButtonInviteLabel = null;
    public UILabel OtherButtonSerialLabel = null;

    // Open/Close button
    public GameObject OpenButton = null;
    /// <summary>
    /// Shown while a submenu is open and hidden when it closes, by showSubMenuAnimation and
    /// hideSubMenuAnimation through SetCloseButtonStatus.
    /// </summary>
    public GameObject CloseButton = null;

    // Background Blur Material
    public Shader BlurShader = null;
    /// <summary>
    /// Activated by FreezeAll(true) while a submenu is open and kept one depth step below
    /// NGUICamera.
    /// </summary>
    public Camera EffectCamera = null;

    /// <summary>
    /// World positions written to the groups every time they are shown, so moving a group in the
    /// scene does not change where it appears.
    /// </summary>
    public FooterPosition FooterMenuPosition;
    public FooterPosition QuestSubMenuUpperPosition;
    public FooterMenuPageController.FooterPosition QuestSubMenuMiddlePosition;
    public FooterMenuPageController.FooterPosition UnitSubMenuPosition;
    public FooterMenuPageController.FooterPosition OtherSubMenuPosition;

    /// <summary>
    /// Set by InitFieldIcon to the last active field whose isFirst flag is true; left at its
    /// earlier value when no field is flagged.
    /// </summary>
    private FieldSummaryModel currentFieldModel = null;

    /// <summary>
    /// One-shot flag: set when Help opens the webview, consumed by the next OnEnable to skip init
    /// and the icon rebuild, and cleared by the webview's close callback.
    /// </summary>
    private bool mustSkipEnableFunction = false;

    /// <summary>
    /// Loaded in init; SetQuestSubMenuButtonStatus reads enableShortcut from it and
    /// switchQuestSubMenu reads the next story field and world ids, so init has to run before
    /// either.
    /// </summary>
    private NextStoryDataModel nextStoryDataModel = null;

    /// <summary>
    /// URL of the summon webview saved by OnOpenButtonClicked just before it hides the webview, and
    /// reloaded by OnCloseButtonClicked.
    /// </summary>
    private string summonUrl;

    /// <summary>
    /// The clicked submenu button or world icon, stored before switchPage because the switch
    /// delegates read it later, after a delay or a server round trip; init resets it.
    /// </summary>
    private GameObject sendButton = null;

    /// <summary>
    /// Yellow tint for the footer button of the current type when that button is enabled; the
    /// inactive color keeps about half of each channel and marks the current type when its button
    /// is disabled.
    /// </summary>
    private static readonly Color currentActiveButtonColor = new Color(255f / 255f, 213f / 255f, 0f);
    private static readonly Color currentInactiveButtonColor = new Color(127f / 255f, 109f / 255f, 0f);

    /// <summary>
    /// Binds every button to its handler up front; SetFooterButtonStatus and the submenu status
    /// methods later rebind or unbind each one from the runtime flags. The submenu arrays are read
    /// for Length without a null check, so they must be assigned in the Inspector, even if empty.
    /// </summary>
    void Awake()
    {

        // Regist callback for ui buttons
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome), "OnHomeButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), "OnQuestButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), "OnUnitButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), "OnSummonButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop), "OnShopButtonClicked");
        RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther), "OnOtherButtonClicked");

        // All buttons of one submenu share a single handler, which tells them apart by comparing
        // the sender with the enum-indexed array slots.
        if (UnitButtonArray.Length > 0)
        {
            foreach (var button in UnitButtonArray)
            {
                RegistUIButton(button, "OnUnitSubMenuButtonClicked");
            }
        }

        if (QuestButtonArray.Length > 0)
        {
            foreach (var button in QuestButtonArray)
            {
                RegistUIButton(button, "OnQuestSubMenuButtonClicked");
            }
        }
        if (OtherButtonArray.Length > 0)
        {
            foreach (var button in OtherButtonArray)
            {
                RegistUIButton(button, "OnOtherSubMenuButtonClicked");
            }
        }

        // Both buttons start on the open handler; SetCloseButtonStatus gives the close button
        // OnCloseButtonClicked when it is shown with FooterCloseButton set.
        RegistUIButton(OpenButton, "OnOpenButtonClicked");
        RegistUIButton(CloseButton, "OnOpenButtonClicked");

        RegistUIButton(QuestLeftArrow, "OnQuestLeftArrowClicked");
        RegistUIButton(QuestRightArrow, "OnQuestRightArrowClicked");

        // multi touch disable
        NGUICamera.allowMultiTouch = false;
    }

    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so init and InitFieldIcon run twice
    /// then. FreezeAll(false) turns the effect camera off if the scene left it on.
    /// </summary>
    private void Start()
    {
        init();
        InitFieldIcon();

        if (netUICon == null)
        {
            netUICon = GameObject.FindObjectOfType<NetUIController>();
        }

        FreezeAll(false);
    }
    /// <summary>
    /// Rebuilds state on every re-activation except the one right after Help opens the webview,
    /// when the flag is consumed instead.
    /// </summary>
    private void OnEnable()
    {
        if (mustSkipEnableFunction)
        {
            mustSkipEnableFunction = false;
            return;
        }
        init();
        InitFieldIcon();
    }
    private void OnDisable()
    {
    }

    /// <summary>
    /// Refreshes the atlas textures, reloads nextStoryDataModel and sets the summon button's event
    /// badge; a missing UserDataModel hides the badge.
    /// </summary>
    private void init()
    {
        SetAtlasTexture();
        nextStoryDataModel = Singleton<DataBase>.Instance.GetModel<NextStoryDataModel>();

        // [NOTE] 新規追加 UserDataModelの更新で　summonボタンのピカピカを変えるように修正。
        {
            UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            bool isEventCampaign = false;
            if (user != null)
            {
                isEventCampaign = user.onEvent;
            }
            
            // Transform.FindChild returns null for a missing child, so the summon bubble must
            // contain a child named Sprite_Event.
            SummonButtonBubble.transform.FindChild("Sprite_Event").gameObject.SetActive(isEventCampaign);
        }
        
        // Forget the button from any earlier click so delayed switches only see a fresh sender.
        sendButton = null;
    }

    /// <summary>
    /// Rebuilds the world icon row from the FieldSummaryModel array. Inactive fields get no icon
    /// and use no index, so positions stay contiguous; available fields are bound to
    /// OnWorldIconButtonClicked and the rest unbound. For example, fields [active, inactive,
    /// active] give two icons at positions 0 and 1.
    /// </summary>
    public void InitFieldIcon()
    {
        FieldSummaryModel[] fieldSummaryArray = Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>();
        // Object.Destroy is deferred to the end of the frame, so the old icons remain children of
        // QuestGrid until then.
        foreach (Transform child in QuestGrid.transform)
        {
            Destroy(child.gameObject);
        }
        int iconIndex = 0;
        // The database array is iterated without a null check, so the FieldSummaryModel array must
        // already be in the database.
        foreach (var fieldSummaryModel in fieldSummaryArray)
        {
            if (fieldSummaryModel.active == false)
            {
                continue;
            }
            // NGUITools.AddChild clones the WorldIconBase template under QuestGrid; the clone is
            // activated explicitly below.
            GameObject iconObj = NGUITools.AddChild(QuestGrid, WorldIconBase);
            if (iconObj != null)
            {
                var worldIconBase = iconObj.GetComponent<WorldIconBaseController>();
                if (worldIconBase != null)
                {
                    worldIconBase.IconModel = fieldSummaryModel;
                    worldIconBase.SetPosition(iconIndex);
                }

                iconObj.SetActive(true);
                iconIndex++;

                if (fieldSummaryModel.available)
                {
                    RegistUIButton(iconObj, "OnWorldIconButtonClicked");
                }
                else
                {
                    UnregistUIButton(iconObj);
                }
            }

            // Checked even when no icon was created, and the last flagged active field wins.
            if (fieldSummaryModel.isFirst)
            {
                currentFieldModel = fieldSummaryModel;
            }
        }
    }


    // Animation processing
    public void FooterMenuBottomButtonsAppear()
    {
        // The position is reapplied on every call, but activation, the status refresh and the
        // appear animation happen only while DispFooterMenu says the bar is hidden, so repeated
        // calls do not replay the animation.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        FooterButtonGroup.transform.position = new Vector3(FooterMenuPosition.x, FooterMenuPosition.y, FooterMenuPosition.z);

        if (!FooterMenuRuntime.DispFooterMenu)
        {
            if (!PrefabRoot.activeSelf)
            {
                PrefabRoot.SetActive(true);
            }

            if (!FooterButtonGroup.activeSelf)
            {
                FooterButtonGroup.SetActive(true);
            }

            // Status is refreshed before the animation so the bar appears with its tints and
            // bindings already set.
            SetFooterButtonStatus();
            MyAnimationUtility.PlayAnimation(FooterButtonGroup, "Footermenuappearsanim");
            FooterMenuRuntime.DispFooterMenu = true;
        }
    }

    public void FooterMenuBottomButtonsDisappears()
    {
        // There is no DispFooterMenu check here; SwitchPageTask checks it before calling, while
        // OnCloseButtonClicked checks IsFooterMenu instead. The appear clip is played with the 1f,
        // -1.5f argument pair every close in this class uses, and the group stays active
        // afterwards.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        MyAnimationUtility.PlayAnimation(FooterButtonGroup, "Footermenuappearsanim", 1f, -1.5f);

        FooterMenuRuntime.DispFooterMenu = false;
    }

    private void setButtonColliderEnable(GameObject button, bool enable)
    {
        // Only a BoxCollider is looked up; a button without one is left as it is.
        Collider collider = button.GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = enable;
        }
    }

    private void showSubMenuAnimation()
    {
        // Opens the group for CurrentType only while DispFooterSubMenu is false, otherwise the
        // call does nothing. Home, Summon and Shop fall to the default case: no group appears, but
        // the flag, the open/close buttons and the freeze still change.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        if (!FooterMenuRuntime.DispFooterSubMenu)
        {
            switch (FooterMenuRuntime.CurrentType)
            {
                case FooterMenuUtility.FooterType.TypeQuest:
                    if (!QuestButtonGroup.activeSelf)
                    {
                        QuestButtonGroup.SetActive(true);
                    }
                    // The quest submenu has two sub-groups placed separately; the outer
                    // QuestButtonGroup keeps its own position.
                    QuestUpperButtonGroup.transform.position  = new Vector3(QuestSubMenuUpperPosition.x, QuestSubMenuUpperPosition.y, QuestSubMenuUpperPosition.z);
                    QuestMiddleButtonGroup.transform.position  = new Vector3(QuestSubMenuMiddlePosition.x, QuestSubMenuMiddlePosition.y, QuestSubMenuMiddlePosition.z);

                    MyAnimationUtility.PlayAnimation(QuestButtonGroup, "Footermenu_Quest");
                    // Binding happens here, after hideSubMenuAnimation has unbound every submenu
                    // button, so opening a submenu is what makes its buttons clickable again.
                    SetQuestSubMenuButtonStatus();
                    break;
                case FooterMenuUtility.FooterType.TypeUnit:
                    if (!UnitButtonGroup.activeSelf)
                    {
                        UnitButtonGroup.SetActive(true);
                    }
                    UnitButtonGroup.transform.position  = new Vector3(UnitSubMenuPosition.x, UnitSubMenuPosition.y, UnitSubMenuPosition.z);
                    MyAnimationUtility.PlayAnimation(UnitButtonGroup, "Footermenu_Unit");
                    SetUnitSubMenuButtonStatus();
                    break;
                case FooterMenuUtility.FooterType.TypeOther:
                    if (!OtherButtonGroup.activeSelf)
                    {
                        OtherButtonGroup.SetActive(true);
                    }
                    OtherButtonGroup.transform.position  = new Vector3(OtherSubMenuPosition.x, OtherSubMenuPosition.y, OtherSubMenuPosition.z);
                    MyAnimationUtility.PlayAnimation(OtherButtonGroup, "Footermenu_Other");
                    SetOtherSubMenuButtonStatus();
                    break;
                default:
                    break;
            }

            // Swap the open button for the close button and raise the effect camera behind the UI.
            FooterMenuRuntime.DispFooterSubMenu = true;
            SetOpenButtonStatus(false);
            SetCloseButtonStatus(true);
            FreezeAll(true);
        }
    }

    private void hideSubMenuAnimation()
    {
        // Unbinds every footer, submenu, open/close and arrow button even when no submenu is
        // shown; callers follow with SetFooterButtonStatus or a submenu status method to make them
        // clickable again, as OnOpenButtonClicked and OnCloseButtonClicked do.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        footerButtonUnregistAll();
        if (FooterMenuRuntime.DispFooterSubMenu)
        {
            switch (FooterMenuRuntime.CurrentType)
            {
                case FooterMenuUtility.FooterType.TypeQuest:
                    // Plays the group's clip with the closing arguments; the group stays active
                    // until footerButtonDisable or FooterButtonAllDisable deactivates it.
                    MyAnimationUtility.PlayAnimation(QuestButtonGroup, "Footermenu_Quest", 1f, -1.5f);
                    break;
                case FooterMenuUtility.FooterType.TypeUnit:
                    MyAnimationUtility.PlayAnimation(UnitButtonGroup, "Footermenu_Unit", 1f, -1.5f);
                    break;
                case FooterMenuUtility.FooterType.TypeOther:
                    MyAnimationUtility.PlayAnimation(OtherButtonGroup, "Footermenu_Other", 1f, -1.5f);
                    break;
                default:
                    break;
            }

            FooterMenuRuntime.DispFooterSubMenu = false;
            SetCloseButtonStatus(false);
            // DispFooterSubMenu was cleared just above, so the open button comes back exactly when
            // IsFooterOpenButton is set.
            if ((FooterMenuRuntime.IsFooterOpenButton) && (FooterMenuRuntime.DispFooterSubMenu == false))
            {
                SetOpenButtonStatus(true);
            }
            FreezeAll(false);
        }
    }

    /// <summary>
    /// Delegate chosen by each click handler just before switchPage, which runs it at once or after
    /// the party save reply; it has to be assigned before switchPage is called.
    /// </summary>
    private Action switchPageAction = null;
    /// <summary>
    /// With FooterMenuClose false (Quest, Unit and Other footer clicks) it only closes the open
    /// submenu and deactivates its group before the caller changes CurrentType; footerButtonDisable
    /// reads CurrentType, so this order matters. With true it also hides the footer bar, the home
    /// page UI and both open and close buttons ahead of a page switch.
    /// </summary>
    public void SwitchPageTask(bool FooterMenuClose = false)
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        if (FooterMenuRuntime.DispFooterSubMenu)
        {
            hideSubMenuAnimation();

            if (!FooterMenuClose)
            {
                footerButtonDisable();
            }
        }

        if (FooterMenuClose)
        {
            if (FooterMenuRuntime.DispFooterMenu)
            {
                FooterMenuBottomButtonsDisappears();
            }
            HomePageAnimation();
            SetCloseButtonStatus(false);
            SetOpenButtonStatus(false);
        }
    }

    /// <summary>
    /// DispHomePageButton is consumed here: it is cleared whatever DefaultType is, and the home
    /// page UI is told to disappear only when the default type is Home and an object named
    /// HomePageController exists.
    /// </summary>
    public void HomePageAnimation()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        if (FooterMenuRuntime.DispHomePageButton == true)
        {
            FooterMenuRuntime.DispHomePageButton = false;
            if (FooterMenuRuntime.DefaultType == FooterMenuUtility.FooterType.TypeHome)
            {
                GameObject homePageController = GameObject.Find("HomePageController");
                if (homePageController != null)
                {
                    homePageController.GetComponent<HomePageController>().uiDisappears();
                }
            }
        }
    }

    /// <summary>
    /// Tints every UISprite, UILabel, UITexture and UICustomSprite on the button and its children;
    /// the flags let a caller skip a widget kind. GetComponentsInChildren without includeInactive
    /// skips children on inactive objects, so those keep their old tint.
    /// </summary>
    private void changeButtonColor(GameObject button, Color color, bool isSprite = true, bool isLabel = true, bool isTextures = true, bool isCustomSprite = true)
    {
        if (isSprite)
        {
            UISprite[] sprites = button.GetComponentsInChildren<UISprite>();
            if (sprites.Length > 0)
            {
                foreach (var sprite in sprites)
                {
                    sprite.color = color;
                }
            }
        }

        if (isLabel)
        {
            UILabel[] labels = button.GetComponentsInChildren<UILabel>();
            if (labels.Length > 0)
            {
                foreach (var label in labels)
                {
                    label.color = color;
                }
            }
        }

        if (isTextures)
        {
            UITexture[] textures = button.GetComponentsInChildren<UITexture>();
            if (textures.Length > 0)
            {
                foreach (var texture in textures)
                {
                    texture.color = color;
                }
            }
        }

        if (isCustomSprite)
        {
            UICustomSprite[] customSprites = button.GetComponentsInChildren<UICustomSprite>();
            if (customSprites.Length > 0)
            {
                foreach (var customSprite in customSprites)
                {
                    customSprite.color = color;
                }
            }
        }

    }

    // footer button
    public void SetFooterButtonStatus()
    {
        // Each of the six footer buttons gets one of four looks from its flag and whether it is
        // CurrentType: enabled and current uses currentActiveButtonColor, enabled otherwise white,
        // disabled and current currentInactiveButtonColor, disabled otherwise gray. For example,
        // with CurrentType Quest and QuestButton false, the Quest button is unbound and dim
        // yellow.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        // Home button
        if (FooterMenuRuntime.HomeButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome), "OnHomeButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeHome)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), Color.white);
            }
        } 
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeHome));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeHome)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeHome), Color.gray);
            }

        }

        // Quest button
        if (FooterMenuRuntime.QuestButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), "OnQuestButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeQuest)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeQuest));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeQuest)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeQuest), Color.gray);
            }
        }

        // Unit button
        if (FooterMenuRuntime.UnitButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), "OnUnitButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeUnit)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeUnit));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeUnit)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeUnit), Color.gray);
            }
        }

        // Summon button
        if (FooterMenuRuntime.SummonButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), "OnSummonButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeSummon)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeSummon));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeSummon)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeSummon), Color.gray);
            }
        }

        // Shop button
        if (FooterMenuRuntime.ShopButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop), "OnShopButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeShop)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeShop));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeShop)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeShop), Color.gray);
            }
        }

        // Other button
        if (FooterMenuRuntime.OtherButton == true)
        {
            RegistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther), "OnOtherButtonClicked");
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeOther)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), currentActiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), Color.white);
            }
        }
        else
        {
            UnregistUIButton(getFooterButton(FooterMenuUtility.FooterType.TypeOther));
            if (FooterMenuRuntime.CurrentType == FooterMenuUtility.FooterType.TypeOther)
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), currentInactiveButtonColor);
            }
            else
            {
                changeButtonColor(getFooterButton(FooterMenuUtility.FooterType.TypeOther), Color.gray);
            }
        }
      
    }

    // Header menu button
    public void SetOpenButtonStatus(bool status)
    {
        // Binding and tint are applied only when the button goes from hidden to shown; if it is
        // already active, a later change of FooterOpenButton is picked up only after it has been
        // hidden once.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        if (FooterMenuRuntime != null)
        {
            FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        }

        if (status)
        {
            if (!OpenButton.activeSelf)
            {
                OpenButton.SetActive(true);
                // open -> Eventcampaign end : change to disable, but button must be enable.
                if (FooterMenuRuntime.FooterOpenButton)
                {
                    RegistUIButton(OpenButton, "OnOpenButtonClicked");
                    changeButtonColor(OpenButton, Color.white);
                }
                else
                {
                    UnregistUIButton(OpenButton);
                    changeButtonColor(OpenButton, Color.gray);
                }
            }
        }
        else
        {
            if (OpenButton.activeSelf)
            {
                OpenButton.SetActive(false);
            }
        }
    }

    public void SetCloseButtonStatus(bool status)
    {
        // Same hidden-to-shown rule as the open button, but an enabled close button is bound to
        // OnCloseButtonClicked, replacing the open handler Awake gave it.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        if (status)
        {
            if (!CloseButton.activeSelf)
            {
                CloseButton.SetActive(true);
                // close is enable。close -> Eventcampaign end : change to disable
                if (FooterMenuRuntime.FooterCloseButton)
                {
                    RegistUIButton(CloseButton, "OnCloseButtonClicked");
                    changeButtonColor(CloseButton, Color.white);
                }
                else
                {
                    UnregistUIButton(CloseButton);
                    changeButtonColor(CloseButton, Color.gray);
                }
            }
        }
        else
        {
            if (CloseButton.activeSelf)
            {
                CloseButton.SetActive(false);
            }
        }

    }

    // Quest sub menu button
    public void SetQuestSubMenuButtonStatus()
    {
        // Buttons are matched by reference against the slots given by QuestButtonType, so a button
        // in a slot no type maps to is left untouched. Story needs both its runtime flag and the
        // shortcut flag from nextStoryDataModel.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        // story,daily
        foreach(var button in QuestButtonArray)
        {
            // The slot lookups run for every button, so QuestButtonArray must be long enough for
            // each QuestButtonType index.
            if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story))
            {
                // Story
                if (FooterMenuRuntime.QuestSubMenuStoryButton && nextStoryDataModel.enableShortcut)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }

            }
            else if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Daily))
            {
                // Daily
                if (FooterMenuRuntime.QuestSubMenuDailyButton)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Competition))
            {
                // Competition
                if (FooterMenuRuntime.QuestSubMenuCompetitionButton)
                {
                    RegistUIButton(button, "OnQuestSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }

        // One area flag covers both arrows and all world icons: when on, icons follow their own
        // available flag but keep their tint; when off, every icon is unbound and greyed.
        if (FooterMenuRuntime.QuestSubMenuAreaButton)
        {
            RegistUIButton(QuestLeftArrow, "OnQuestLeftArrowClicked");
            changeButtonColor(QuestLeftArrow, Color.white);
            RegistUIButton(QuestRightArrow, "OnQuestRightArrowClicked");
            changeButtonColor(QuestRightArrow, Color.white);

            WorldIconBaseController[] iconButtonList = QuestGrid.GetComponentsInChildren<WorldIconBaseController>();
            foreach (var button in iconButtonList)
            {
                if (button.IconModel.available)
                {
                    RegistUIButton(button.gameObject, "OnWorldIconButtonClicked");
                }
                else
                {
                    UnregistUIButton(button.gameObject);
                }
            }
        }
        else
        {
            UnregistUIButton(QuestLeftArrow);
            changeButtonColor(QuestLeftArrow, Color.gray);
            UnregistUIButton(QuestRightArrow);
            changeButtonColor(QuestRightArrow, Color.gray);

            WorldIconBaseController[] iconButtonList = QuestGrid.GetComponentsInChildren<WorldIconBaseController>();
            foreach (var button in iconButtonList)
            {
                UnregistUIButton(button.gameObject);
                changeButtonColor(button.gameObject, Color.gray);
            }
        }

    }

    // Unit sub menu button
    public void SetUnitSubMenuButtonStatus()
    {
        // Same slot matching as the quest submenu; each unit type has its own runtime flag, and
        // enabled buttons become white and bound, the others gray and unbound.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        // composition
        foreach (var button in UnitButtonArray)
        {
            if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition))
            {
                if (FooterMenuRuntime.UnitSubMenuCompositionButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Enhancement))
            {
                // enhancement
                if (FooterMenuRuntime.UnitSubMenuEnhancementButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Evolution))
            {
                // evolution
                if (FooterMenuRuntime.UnitSubMenuEvolutionButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Sale))
            {
                // sale
                if (FooterMenuRuntime.UnitSubMenuSaleButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Union))
            {
                // union
                if (FooterMenuRuntime.UnitSubMenuUnionButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.UnitList))
            {
                // unitList
                if (FooterMenuRuntime.UnitSubMenuUnitListButton)
                {
                    RegistUIButton(button, "OnUnitSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }
    }

    // Other sub menu button
    public void SetOtherSubMenuButtonStatus()
    {
        // Each other-menu type is matched by slot as in the other submenus. Serial and Invite also
        // swap their text, and Invite its icon, on IsInviteEnabled before their flags are applied,
        // so each label follows the same check that picks its page in switchQtherSubMenu.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        foreach (var button in OtherButtonArray)
        {

            if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.UserInfo))
            {
                // UserInfo
                if (FooterMenuRuntime.OtherSubMenuUserInfoButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Guide))
            {
                // Guide
                if (FooterMenuRuntime.OtherSubMenuGuideButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Item))
            {
                // Item
                if (FooterMenuRuntime.OtherSubMenuItemButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.DataTransfer))
            {
                // DataTransfer
                if (FooterMenuRuntime.OtherSubMenuDataTransferButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Story))
            {
                // Story
                if (FooterMenuRuntime.OtherSubMenuStoryButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Help))
            {
                // Help
                if (FooterMenuRuntime.OtherSubMenuHelpButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Mission))
            {
                // Mission
                if (FooterMenuRuntime.OtherSubMenuMissionButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Sound))
            {
                // Sound
                if (FooterMenuRuntime.OtherSubMenuSoundButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Pictorial))
            {
                // Pictorial
                if (FooterMenuRuntime.OtherSubMenuPictorialButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Serial))
            {
                // IsInviteEnabled rereads MenuDataModel on each call, so the label follows the
                // model as it is now.
                if (IsInviteEnabled())
                {
                    OtherButtonSerialLabel.text = "シリアル";
                }
                else
                {
                    OtherButtonSerialLabel.text = "ペンタグラム";
                }
                // Serial
                if (FooterMenuRuntime.OtherSubMenuSerialButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Invite))
            {
                if(IsInviteEnabled())
                {
                    OtherButtonInviteIcon.spriteName = "icon_invite";
                    OtherButtonInviteLabel.text = "招待";
                }
                else
                {
                    OtherButtonInviteIcon.spriteName = "icon_present";
                    OtherButtonInviteLabel.text = "プレゼント";
                }

                // Invite
                if (FooterMenuRuntime.OtherSubMenuInviteButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Friend))
            {
                // Friend
                if (FooterMenuRuntime.OtherSubMenuFriendButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Agreement))
            {
                // Agreement
                if (FooterMenuRuntime.OtherSubMenuAgreementButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
            else if (button == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Credit))
            {
                // Credit
                if (FooterMenuRuntime.OtherSubMenuCreditButton)
                {
                    RegistUIButton(button, "OnOtherSubMenuButtonClicked");
                    changeButtonColor(button, Color.white);
                }
                else
                {
                    UnregistUIButton(button);
                    changeButtonColor(button, Color.gray);
                }
            }
        }
    }







    /// <summary>
    /// Unbinds everything Awake bound; world icons are not touched here, their binding is left to
    /// InitFieldIcon and SetQuestSubMenuButtonStatus.
    /// </summary>
    private void footerButtonUnregistAll()
    {
        foreach (var button in FooterButtonArray)
        {
            if (button != null)
            {
                UnregistUIButton(button);
            }
        }
        if (UnitButtonArray.Length > 0)
        {
            foreach (var button in UnitButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }
        if (QuestButtonArray.Length > 0)
        {
            foreach (var button in QuestButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }
        if (OtherButtonArray.Length > 0)
        {
            foreach (var button in OtherButtonArray)
            {
                if (button != null)
                {
                    UnregistUIButton(button);
                }
            }
        }

        UnregistUIButton(OpenButton);
        UnregistUIButton(CloseButton);
        UnregistUIButton(QuestLeftArrow);
        UnregistUIButton(QuestRightArrow);
    }

    // Callback
    // Footer button callback
    public void OnHomeButtonClicked()
    {
        // Home, Summon and Shop close the whole footer and then switch through switchPage, so any
        // pending party edits are saved before the page changes.
        SwitchPageTask(true);
        switchPageAction = switchHomePage;
        switchPage();
    }

    private void switchHomePage()
    {
        // The footer root and all groups are deactivated in the same delayed callback as the
        // switch, so the bar only returns when FooterMenuBottomButtonsAppear runs again.
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true));
            PrefabRoot.SetActive(false);
            FooterButtonAllDisable();
        });
    }

    public void OnQuestButtonClicked()
    {
        // Quest, Unit and Other open a submenu instead of switching page: close the current
        // submenu, move CurrentType, recolor the footer, then open the group for the new type.
        // Clicking the same footer button again closes and reopens the same submenu.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask();
        FooterMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeQuest;
        SetFooterButtonStatus();
        showSubMenuAnimation();
    }

    public void OnUnitButtonClicked()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask();
        FooterMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeUnit;
        SetFooterButtonStatus();
        showSubMenuAnimation();
    }

    public void OnSummonButtonClicked()
    {
        // During the first-summon tutorial the effect camera's collider is switched off before
        // leaving the page.
        if (TutorialManager.IsFirstNormalSummon())
        {
            FooterMenuUtility.SetEffectCameraColliderStatus(false);
        }

        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(true);
        switchPageAction = switchSummonPage;
        switchPage();
    }

    private void switchSummonPage()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new SummonTopPagePretask());
            PrefabRoot.SetActive(false);
            FooterButtonAllDisable();
        });
    }

    public void OnShopButtonClicked()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask(true);
        switchPageAction = switchShopPage;
        switchPage();
    }

    private void switchShopPage()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new ShopTopPagePretask());
            PrefabRoot.SetActive(false);
            FooterButtonAllDisable();
        });
    }

    public void OnOtherButtonClicked()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        SwitchPageTask();
        FooterMenuRuntime.CurrentType = FooterMenuUtility.FooterType.TypeOther;
        SetFooterButtonStatus();
        showSubMenuAnimation();
    }


    /// <summary>
    /// The clicked icon is kept in sendButton for switchAreaPage, which may run only after the
    /// party save reply.
    /// </summary>
    public void OnWorldIconButtonClicked(GameObject sender)
    {
        SwitchPageTask(true);
        sendButton = sender;
        switchPageAction = switchAreaPage;
        switchPage();
    }

    private void switchAreaPage()
    {

        // Maps the icon's field id to the battle selection: no controller, or an id of 0 or less,
        // falls back to world 1, field 1; id 1 gives world 1, field 1; any other id keeps its
        // field with world 0, so field 4 becomes world 0, field 4.
        BattleSelectedModel bsm = BattleSelectedModel.Get();

        WorldIconBaseController worldIconBase = sendButton.GetComponent<WorldIconBaseController>();
        int fieldId = 0;
        if (worldIconBase != null)
        {
            fieldId = worldIconBase.FieldId;
        }

        if (fieldId <= 0)
        {
            bsm.worldId = 1; // 本編１章等を指定
            bsm.fieldId = 1; // 本編１章等を指定
        }
        else
        {
            if (fieldId == 1)
            {
                bsm.worldId = 1;
            }
            else
            {
                bsm.worldId = 0;
            }

            bsm.fieldId = fieldId;
        }

        // Here the wait is a fixed 0.2 seconds instead of PageSwitchWait, and the footer is hidden
        // before the switch starts rather than after.
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.2f, () =>
        {
            PrefabRoot.SetActive(false);
            FooterButtonAllDisable();
            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new AreaPagePretask(bsm.fieldId, bsm.worldId));
        });

    }

    /// <summary>
    /// The enum value is used directly as the array index, so FooterButtonArray must be ordered
    /// like FooterType, and a shorter array throws IndexOutOfRangeException. The three lookups
    /// below follow the same rule for their arrays.
    /// </summary>
    private GameObject getFooterButton(FooterMenuUtility.FooterType footerType)
    {
        return FooterButtonArray[(int)footerType];
    }

    private GameObject getUnitSubMenuButton(FooterMenuUtility.UnitButtonType UnitButton)
    {
        return UnitButtonArray[(int)UnitButton];
    }

    private GameObject getQuestSubMenuButton(FooterMenuUtility.QuestButtonType QuestButton)
    {
        return QuestButtonArray[(int)QuestButton];
    }

    private GameObject getOtherSubMenuButton(FooterMenuUtility.OtherButtonType OtherButton)
    {
        return OtherButtonArray[(int)OtherButton];
    }

    // Unit callback
    public void OnUnitSubMenuButtonClicked(GameObject sender)
    {


        // Closes the whole footer first; for Composition during the first party-select tutorial it
        // also sets a fixed tutorial id and hides the tutorial overlay's center anchor.
        SwitchPageTask(true);
        if (sender == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition))
        {
            if (TutorialManager.IsFirstPartySelect())
            {
                TutorialManager.ppt_id = 215;

                GameObject tutorialObj = GameObject.Find("TutorialOverlayPageController");
                if (tutorialObj != null)
                {
                    Transform anchor = tutorialObj.GetComponent<TutorialOverlayPageController>().AnchorCenter;
                    if (anchor != null)
                    {
                        anchor.gameObject.SetActive(false);
                    }
                }
            }
        }

        sendButton = sender;

        switchPageAction = switchUnitSubMenu;
        switchPage();
    }

    private void switchUnitSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            // Compares the stored sender with each slot. Composition drops the cached
            // PartyRuntimeModel and passes 0 to the party edit pretask during the first
            // party-select tutorial, 1 otherwise. A sender matching no slot switches no page but
            // still deactivates all groups.
            if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Composition))
            {
                Singleton<DataBase>.Instance.DeleteModel<PartyRuntimeModel>();
                if (TutorialManager.IsFirstPartySelect())
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new PartyEditPagePretask(0));
                }
                else
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("party_edit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new PartyEditPagePretask(1));
                }
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Enhancement))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask());
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Union))
            {
                // Union reuses the unit list page: both unload-all options are turned off, and the
                // list's static mode is set before the switch so the page opens in union base
                // selection.
                UnitListPretask unitListPretask = new UnitListPretask();
                unitListPretask.SetUnloadAssetBundleAll(false);
                unitListPretask.SetUnloadTextureAll(false);
                // set UnitList mode to UnionBaseSelect.
                UnitListProperties.Mode = UnitListProperties.UnitListMode.UnionBaseSelect;
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, unitListPretask);
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.UnitList))
            {
                // Clears fromSummon on the cached selection so the unit top page does not treat it
                // as coming from a summon.
                UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
                if (unitSelectedModel != null)
                {
                    unitSelectedModel.fromSummon = false;
                    Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
                }
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false, 0));
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Evolution))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionPagePretask());
            }
            else if (sendButton == getUnitSubMenuButton(FooterMenuUtility.UnitButtonType.Sale))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitSalePretask());
            }
            FooterButtonAllDisable();

        });
    }


    // Quest callback
    public void OnQuestSubMenuButtonClicked(GameObject sender)
    {
        // Same shape as the unit handler; the Story button hides the tutorial's top-right anchor
        // during the first party-select tutorial.
        SwitchPageTask(true);
        if (sender == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story))
        {
            if (TutorialManager.IsFirstPartySelect())
            {
                GameObject tutorialObj = GameObject.Find("TutorialOverlayPageController");
                if (tutorialObj != null)
                {
                    Transform anchor = tutorialObj.GetComponent<TutorialOverlayPageController>().AnchorTopRight;
                    if (anchor != null)
                    {
                        anchor.gameObject.SetActive(false);
                    }
                }
            }
        }

        sendButton = sender;
        switchPageAction = switchQuestSubMenu;
        switchPage();
    }
    private void switchQuestSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            // The tutorial story path records the FirstQuestStart status, sends it, and switches
            // to area 1, 1 only in the connection callback; otherwise it uses the next story field
            // and world ids from nextStoryDataModel.
            if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Story))
            {
                if (TutorialManager.IsFirstPartySelect())
                {
                    TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstQuestStart, (api) =>
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
                            PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1));
                        });
                    });
                }
                else
                {
                    BattleSelectedModel bsm = BattleSelectedModel.Get();
                    bsm.fieldId = nextStoryDataModel.nextStoryFieldId;
                    bsm.worldId = nextStoryDataModel.nextStoryWorldId;
                    Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new AreaPagePretask(bsm.fieldId, bsm.worldId));
                }
            }
            else if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Daily))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
            }
            else if (sendButton == getQuestSubMenuButton(FooterMenuUtility.QuestButtonType.Competition))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new EventQuestDetailPagePretask());
            }
            FooterButtonAllDisable();
        });
    }

    // Other callback
    public void OnOtherSubMenuButtonClicked(GameObject sender)
    {
        // Help does not leave the page: it shows the webview over the current screen, disables
        // every UI camera, and leaves the submenu open; the close callback undoes the changes.
        // Without a NetUIController nothing happens. Every other button closes the footer and
        // switches page like the other submenus.
        if (sender == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Help))
        {
            if (netUICon != null)
            {
                // Set before the webview is shown so an OnEnable that fires while it is open skips
                // the rebuild.
                mustSkipEnableFunction = true;

                GameObject webObj = netUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);

                WebviewUIController webcon = webObj.GetComponent<WebviewUIController>();

                webcon.SetFrameActive(true);
                webcon.SetReturnButton();
                // The event mask is cleared so the footer camera ignores touches while the webview
                // is up, and the footer goes to the default layer; the close callback puts both
                // back on the footer layer.
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE); /* for Compatible  WebView.　*/
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

                // The camera list is captured here and restored by ActiveCameraAll in the close
                // callback.
                InactiveCameraAll();
              
                // The callback also clears the skip flag in case no OnEnable consumed it while the
                // webview was open.
                webcon.CloseCallback = () => {
                                                 mustSkipEnableFunction = false;
                                                 FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);
                                                 FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                                                 ActiveCameraAll();
                                             };

                webcon.SetTitleLabel(WebviewConfig.MENU_HELP_TEXT);

                var webViewLoader = webcon.GetComponent<WebviewLoader>();
                // Margins are set on the loader component of the webview object, then the help URL
                // is loaded through the static LoadURL.
                webViewLoader.SetMargins(12, 68, 18, 20);
                WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);
            }
        }
        else
        {
            SwitchPageTask(true);
            if (sender == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Item))
            {
                if (TutorialManager.IsFirstMaterial())
                {
                    GameObject tutorialObj = GameObject.Find("TutorialOverlayPageController");
                    if (tutorialObj != null)
                    {
                        Transform anchor = tutorialObj.GetComponent<TutorialOverlayPageController>().AnchorCenter;
                        if (anchor != null)
                        {
                            anchor.gameObject.SetActive(false);
                        }
                    }
                }
            }
            sendButton = sender;
            switchPageAction = switchQtherSubMenu;
            switchPage();
        }
    }
    /// <summary>
    /// Routes the stored sender to its page; Help has no branch because it never reaches
    /// switchPage. DataTransfer clears a static flag on the migration enter page controller after
    /// requesting the switch.
    /// </summary>
    private void switchQtherSubMenu()
    {
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.UserInfo))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuPlayerinfoPagePretask(false, 0));
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Guide))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_link_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuLinkPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Item))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("item_list_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new ItemListPagePretask(0, 0));
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.DataTransfer))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_migration_publication_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuMigrationPublicationPretask());
                MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = false;
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Story))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Mission))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("mission_top_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MissionTopPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Sound))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_setting_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSettingPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Pictorial))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_unitlist_page",
                    PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.MustClean, new MenuUnitlistPagePretask(true));
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Serial))
            {
                // Serial and Invite each go to one of two pages depending on IsInviteEnabled,
                // matching the labels set by SetOtherSubMenuButtonStatus; the pentagram branch
                // sets two static fields on its controller before switching.
                if (IsInviteEnabled())
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("menu_serial_code_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSerialCodePagePretask());
                }
                else
                {
                    PentagramPageController.PageSettings = 2;
                    PentagramPageController.pentagramBGMToPlay = 0;
                    Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", 
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask());
                }
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Invite))
            {
                if (IsInviteEnabled())
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("menu_invitation_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuInvitationPagePretask());
                }
                else
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page",
                        PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask());
                }
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Friend))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("friend_list_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendListPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Agreement))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_agreement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuAgreementPagePretask());
            }
            else if (sendButton == getOtherSubMenuButton(FooterMenuUtility.OtherButtonType.Credit))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_credit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuCreditPagePretask());
            }

            FooterButtonAllDisable();
        });

    }

    // Open button callback
    public void OnOpenButtonClicked()
    {
        // Reopens the footer on the default type's submenu: show the bar, close any submenu (which
        // unbinds all buttons), reset CurrentType to DefaultType, rebind the footer, then open the
        // default submenu. For a Summon default the live webview URL is saved and the webview
        // hidden first.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();
        if (FooterMenuRuntime.DefaultType == FooterMenuUtility.FooterType.TypeSummon)
        {
            // IFを閉じる事でページ遷移が走る可能性がある。
            if (netUICon != null && netUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type) == true)
            {
                // WebviewLoader.Url is read through the class before the webview is hidden.
                summonUrl = WebviewLoader.Url;
                netUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
            }
        }

        FooterMenuBottomButtonsAppear();
        hideSubMenuAnimation();
        FooterMenuRuntime.CurrentType = FooterMenuRuntime.DefaultType;
        SetFooterButtonStatus();
        showSubMenuAnimation();
    }

    // Close button callback
    public void OnCloseButtonClicked()
    {
        // Closes the submenu now and, after PageSwitchWait, deactivates its group and reverts
        // CurrentType to DefaultType; footerButtonDisable must run before the reset because it
        // picks the group from CurrentType. The bar itself is hidden only when IsFooterMenu is
        // false.
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        if (!FooterMenuRuntime.IsFooterMenu)
        {
            FooterMenuBottomButtonsDisappears();
        }

        hideSubMenuAnimation();

        // The lambda captures the same FooterMenuRuntime instance fetched at click time.
        Singleton<CoroutineUtility>.Instance.WaitAndExecute(PageSwitchWait, () =>
        {
            if (FooterMenuRuntime.DefaultType == FooterMenuUtility.FooterType.TypeSummon)
            {
                // IFを閉じる事でページ遷移が走る可能性がある。
                if (netUICon != null && netUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type) == false)
                {
                    // For a Summon default, and only while the webview is not shown, the summon
                    // page restarts and the URL saved by OnOpenButtonClicked is reloaded.
                    GameObject summonConObj = GameObject.Find("SummonTopPageController");
                    if (summonConObj != null)
                    {
                        summonConObj.GetComponent<SummonTopPageController>().StartPage(false);
                    }
                    WebviewLoader.LoadURL(summonUrl);
                }
            }

            footerButtonDisable();
            FooterMenuRuntime.CurrentType = FooterMenuRuntime.DefaultType;
            SetFooterButtonStatus();
        });
    }

    // Quest submenu
    public void OnQuestLeftArrowClicked()
    {
        scrollQuestIcon(-1);
    }
    public void OnQuestRightArrowClicked()
    {
        scrollQuestIcon(1);
    }

    /// <summary>
    /// Moves the SelectorPanel on QuestGrid's parent by one icon and wraps at both ends using the
    /// grid's child count. With 4 icons, left from index 0 gives -1, wrapped to 3; right from index
    /// 3 gives 4, wrapped to 0.
    /// </summary>
    private void scrollQuestIcon(int offset)
    {
        GameObject uiPanelObj = QuestGrid.transform.parent.gameObject;
        SelectorPanel panel = uiPanelObj.GetComponent<SelectorPanel>();
        int pos = panel.Index + offset;
        Debug.Log(panel.Index);
        Debug.Log(pos);
        if (pos < 0)
        {
            pos = QuestGrid.transform.childCount - 1;
        }
        else if (pos >= QuestGrid.transform.childCount)
        {
            pos = 0;
        }
        panel.GoIndex(pos);
    }

    public void FreezeAll(bool enable)
    {

        // The activeSelf checks let each direction act once, so the +10 and -10 on the NGUI camera
        // depth stay paired. For example, NGUI depth 5 becomes 15 with the effect camera at 14
        // while frozen, then 5 and 4 again when released.
        if (enable == true)
        {
            if (!EffectCamera.gameObject.activeSelf)
            {
                EffectCamera.gameObject.SetActive(true);
                NGUICamera.gameObject.camera.depth += 10;
                EffectCamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth - 1;
            }
        }
        else
        {
            if (EffectCamera.gameObject.activeSelf)
            {
                EffectCamera.gameObject.SetActive(false);
                NGUICamera.gameObject.camera.depth -= 10;
                EffectCamera.gameObject.camera.depth = NGUICamera.gameObject.camera.depth - 1;
            }
        }
    }

    /// <summary>
    /// Deactivates the bar and all three submenu groups at once; every page-switch delegate calls
    /// it, and in this class only FooterMenuBottomButtonsAppear reactivates the bar.
    /// </summary>
    public void FooterButtonAllDisable()
    {
        if (FooterButtonGroup.activeSelf)
        {
            FooterButtonGroup.SetActive(false);
        }
        if (QuestButtonGroup.activeSelf)
        {
            QuestButtonGroup.SetActive(false);
        }
        if (UnitButtonGroup.activeSelf)
        {
            UnitButtonGroup.SetActive(false);
        }
        if (OtherButtonGroup.activeSelf)
        {
            OtherButtonGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Deactivates only the group for CurrentType; Home, Summon and Shop have no group, so nothing
    /// changes for them.
    /// </summary>
    private void footerButtonDisable()
    {
        FooterMenuRuntimeModel FooterMenuRuntime = FooterMenuRuntimeModel.Get();

        switch (FooterMenuRuntime.CurrentType)
        {
            case FooterMenuUtility.FooterType.TypeQuest:
                if (QuestButtonGroup.activeSelf)
                {
                    QuestButtonGroup.SetActive(false);
                }
                break;
            case FooterMenuUtility.FooterType.TypeUnit:
                if (UnitButtonGroup.activeSelf)
                {
                    UnitButtonGroup.SetActive(false);
                }
                break;
            case FooterMenuUtility.FooterType.TypeOther:
                if (OtherButtonGroup.activeSelf)
                {
                    OtherButtonGroup.SetActive(false);
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Cameras disabled by InactiveCameraAll, kept so ActiveCameraAll can re-enable them.
    /// </summary>
    private List<UICamera> activeCameras = new List<UICamera>();
    public void InactiveCameraAll()
    {
        // The list is cleared first, so only the latest capture is restored. Every UICamera under
        // PrefabRoot's parent on an active object is disabled and recorded, including one that was
        // already disabled, which ActiveCameraAll will then enable too.
        activeCameras.Clear();
        GameObject uiRootObj = PrefabRoot.transform.parent.gameObject;
        if (uiRootObj != null)
        {
            UICamera[] camList = uiRootObj.GetComponentsInChildren<UICamera>();
            foreach (var cam in camList)
            {
                cam.enabled = false;
                activeCameras.Add(cam);
            }
        }
    }

    /// <summary>
    /// Re-enables the captured cameras without clearing the list, so a second call re-enables the
    /// same set.
    /// </summary>
    public void ActiveCameraAll()
    {
        foreach (var cam in activeCameras)
        {
            cam.enabled = true;
        }
    }

    public bool IsInviteEnabled()
    {
        // False when MenuDataModel is missing or inviteEnabled is off; otherwise the version
        // comparison below decides.
        MenuDataModel menuDataModel = Singleton<DataBase>.Instance.GetModel<MenuDataModel>();
        // The gate passes when the Android valid version is numerically at or after "1.7.2".
        if (menuDataModel != null && menuDataModel.inviteEnabled && MenuTopPageController.CompareVersion("1.7.2", menuDataModel.inviteConfig.validVersion.android) <= 0)
        {
            return true;
        }
        return false;
    }

    void switchPage()
    {
        // Hides the tutorial overlay's center anchor, then either runs switchPageAction at once
        // or, when a party edit is pending (non-null saveParties), saves it first and lets
        // OnReceivePartiesInfo run the action.
        TutorialOverlayPageController totCon = GameObject.FindObjectOfType<TutorialOverlayPageController>();
        if (totCon != null)
        {
            totCon.AnchorCenter.gameObject.SetActive(false);
        }

        PartyEditRuntimeModel peModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
        if (peModel != null && peModel.saveParties != null)
        {
            // delete unitList model, because maybe sortType may be change 
            Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
            // The pending parties are posted to /party/saveParties, and the page switch waits for
            // this reply.
            SavePartiesReq request = new SavePartiesReq(peModel.saveParties);
            MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>(
                "/party/saveParties", request, OnReceivePartiesInfo
                );
            Singleton<APIManager>.Instance.StartConnection(api);
        }
        else
        {
            switchPageAction();
        }
    }

    private void OnReceivePartiesInfo(PartyRes res)
    {
        // Switches page whether or not the save succeeded: success replaces the cached party list,
        // failure only logs. Clearing saveParties keeps the next switchPage from posting the same
        // edits again.
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
        PartyEditRuntimeModel peModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
        if (peModel != null)
        {
            peModel.saveParties = null;
        }
        Singleton<DataBase>.Instance.SetModel<PartyEditRuntimeModel>(peModel);
        switchPageAction();
    }
}
