/*
 * Runs the unit sale screen, where the player picks up to ten units from a recycled NGUI scroll
 * grid and sells them to the server. The grid is built by reset from the UnitListModel in the
 * DataBase singleton, and onInitializeScrollItem fills each cell when it is created or reused.
 * Tapping a cell toggles its unit in SaleList, which drives the reward totals, the selection
 * numbers on the cells and the Sale button state. The Sale button opens an attention, alert or
 * confirm popup depending on the selected units, and OK sends a sell request and a unit list
 * request in one ordered group task. While a popup or the sort page is open, the NGUI camera's
 * event mask is switched away from the Default layer, and the close handlers switch it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitSalePageController : UIControllerBase
{
    #region serialized parameters

    /// <summary>
    /// Cap on SaleList. OnUnitSelected refuses new picks at this count but still allows removals,
    /// and it is shown as the denominator of the selection counter.
    /// </summary>
    private const int _max = 10;

    public GameObject UnitBase;

    public UILabel LabelUnit;

    public UILabel LabelMedal;

    public UILabel PopupLabelMedal;

    public UILabel LabelGold;

    public UILabel PopupLabelGold;

    public UILabel LabelPoint;

    public UILabel PopupLabelPoint;

    public UILabel LabelSelectNum;

    public UILabel LabelCurrentMedal;

    public UILabel LabelCurrentGold;

    public UILabel LabelCurrentPoint;

    public UILabel LabelAttention;

    public UIGradientLabel SaleLabel;

    public GameObject ReturnButton;

    public GameObject SaleButton;

    public GameObject SwitchButton;

    public GameObject SortButton;

    public GameObject BackButton;

    public GameObject ConfirmWindow;

    public GameObject CommitWindow;

    public GameObject AttentionWindow;

    public GameObject AlertWindow;

    public GameObject OKButton;

    public GameObject CancelButton;

    public GameObject AlertOKButton;

    public GameObject AlertCancelButton;

    public GameObject AttentionOKButton;

    public GameObject AttentionNOButton;

    public GameObject UIGrid;

    public GameObject PopupGrid;

    /// <summary>
    /// Dark tint applied to the Sale button sprite and label whenever the button is disabled.
    /// </summary>
    public UnityEngine.Color disableColor = new UnityEngine.Color(0.25f, 0.25f, 0.25f, 1f);

    public UnityEngine.Camera NGUICamera;
    #endregion

    #region private parameters

    /// <summary>
    /// Selected units in the order they were picked. Index + 1 is the number drawn on each cell,
    /// where 0 means not selected. It is cleared by reset and after a successful sale.
    /// </summary>
    private List<UnitSimpleModel> SaleList = new List<UnitSimpleModel>();

    /// <summary>
    /// reset prints this as the selected count just after clearing SaleList. updateSellInfo then
    /// overwrites that label with SaleList.Count.
    /// </summary>
    private int _now = 0;

    /// <summary>
    /// Captured in Awake so reset can return the scroll panel to its starting offset and clip
    /// range.
    /// </summary>
    private UnityEngine.Vector3 panelPosition;

    private UnityEngine.Vector4 panelClipRange;

    /// <summary>
    /// Index into UnitBaseController.DisplayProperties, choosing which property every cell shows.
    /// It is persisted to PlayerPrefs by OnSwitchButtonClicked.
    /// </summary>
    private int propertyIndex;

    /// <summary>
    /// Last sort key pair received by ExecuteSortMessage. reset reapplies it so a rebuilt grid
    /// keeps the chosen order.
    /// </summary>
    private int[] lastSortParameters;

    #endregion

    /// <summary>
    /// Runs once before any scrolling, so the stored values are the panel's untouched start state.
    /// </summary>
    private void Awake()
    {
        UIPanel uiPanel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panelPosition = uiPanel.transform.localPosition;
        panelClipRange = uiPanel.clipRange;
    }

    /// <summary>
    /// Binds each assigned button to its handler by method name. Null fields are skipped. It is
    /// called on every OnEnable.
    /// </summary>
    private void registerButtons()
    {
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (SaleButton != null)
        {
            RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (OKButton != null)
        {
            RegistUIButton(OKButton, "OnOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (CancelButton != null)
        {
            RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (AlertOKButton != null)
        {
            RegistUIButton(AlertOKButton, "OnAlertOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (AlertCancelButton != null)
        {
            RegistUIButton(AlertCancelButton, "OnAlertCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (SwitchButton != null)
        {
            RegistUIButton(SwitchButton, "OnSwitchButtonClicked", UIButtonMessage.Trigger.OnClick, 0f);
        }

        if (SortButton != null)
        {
            RegistUIButton(SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (AttentionOKButton != null)
        {
            RegistUIButton(AttentionOKButton, "OnAttentionOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if (AttentionNOButton != null)
        {
            // The attention popup's NO reuses the cancel handler, which closes both the confirm
            // and attention windows and restores input.
            RegistUIButton(AttentionNOButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }

    /// <summary>
    /// Polled every frame, so it overrides collider states set elsewhere. Sorting is clickable only
    /// while the camera mask is exactly the Default layer bit, meaning no popup or sort page is
    /// open. A null camera also disables it.
    /// </summary>
    private void Update()
    {
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_DEFAULT))
        {
            SortButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            SortButton.GetComponent<BoxCollider>().enabled = false;
        }

        // While any cell is long-pressed, selling is blocked. Otherwise CheckSaleButton decides
        // from the selection.
        if (LongPressTrigger.isAnElementPressed)
        {
            SaleButton.collider.enabled = false;
            SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
            SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
        }
        else
        {
            CheckSaleButton();
        }
    }

    /// <summary>
    /// The Return button appears only when the previous page in history is unit_top_page and the
    /// sale param carries isSummon. The flag is cleared here and set on the top page's param
    /// instead, creating that model if it is missing.
    /// </summary>
    private void OnEnable()
    {
        registerButtons();

        ReturnButton.SetActive(false);
        string history = PageRoot.PeekHistory();
        UnitSalePageParamModel param = Singleton<DataBase>.Instance.GetModel<UnitSalePageParamModel>();
        if (param != null && param.isSummon && history == "unit_top_page")
        {
            ReturnButton.SetActive(true);
            param.isSummon = false;
            Singleton<DataBase>.Instance.SetModel<UnitSalePageParamModel>(param);
            UnitTopPageParamModel topParam = Singleton<DataBase>.Instance.GetModel<UnitTopPageParamModel>();
            // Unity object truth test, so both a null and a destroyed model count as missing.
            if (!topParam)
            {
                 topParam = ScriptableObject.CreateInstance<UnitTopPageParamModel>();
            }
            topParam.isSummon = true;
            Singleton<DataBase>.Instance.SetModel<UnitTopPageParamModel>(topParam);
        }

        // Without the cell prefab the grid cannot be built, so reset and the display preference
        // are skipped.
        if (UnitBase == null)
        {
            return;
        }

        reset();
        SetSkillPreferences();

        SetAtlasTexture();
    }

    /// <summary>
    /// Instantiates the cell prefab as a child of UIGrid and returns it.
    /// </summary>
    public GameObject CreateScrollItem()
    {
        return NGUITools.AddChild(UIGrid, UnitBase);
    }

    /// <summary>
    /// Toggles the tapped unit in SaleList. With 10 already selected, tapping an unselected unit
    /// does nothing, while tapping a selected one removes it. The Sale button is registered again
    /// if it lacks a UICustomButtonMessage component.
    /// </summary>
    public void OnUnitSelected(GameObject sender)
    {
        if (!SaleButton.GetComponent<UICustomButtonMessage>())
        {
            RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        UnitBaseController controller = sender.GetComponent<UnitBaseController>();

        if (controller == null || controller.UnitModel == null)
        {
            Debug.LogWarning("no controller or model set for " + sender);
            return;
        }

        UnitSimpleModel model = controller.UnitModel;

        if (!SaleList.Contains(model) && SaleList.Count >= _max)
        {
            return;
        }

        if (SaleList.Contains(model))
        {
            SaleList.Remove(model);
            controller.isInSale = false;
        }
        else
        {
            SaleList.Add(model);
            controller.isInSale = true;
        }

        // Redraws the tapped cell. refreshSaleList then renumbers every cell, because a removal
        // shifts the indexes of later picks.
        controller.Init();
        updateSellInfo();
        refreshSaleList();

        CheckSaleButton();
    }

    /// <summary>
    /// Sums medals, gold and growth points over SaleList and writes each total, clamped to
    /// 0..99999999, into both the page and popup labels. For example, units worth 300 and 500 gold
    /// show 800. The bracketed hex tags are NGUI color markup.
    /// </summary>
    private void updateSellInfo()
    {
        int medal = 0, gold = 0, point = 0;
        foreach(UnitSimpleModel simple in SaleList)
        {
            medal += simple.sellInfo.medal;
            gold += simple.sellInfo.virtualMoney;
            point += simple.sellInfo.unitGrowthPoint;
        }
        LabelMedal.text = Mathf.Clamp(medal, 0, 99999999).ToString();
        PopupLabelMedal.text = string.Format("獲得メダル[0b7a02]{0}[-]枚", Mathf.Clamp(medal, 0, 99999999));
        LabelGold.text = Mathf.Clamp(gold, 0, 99999999).ToString();
        PopupLabelGold.text = string.Format("獲得ゴールド[0b7a02]{0}[-]G", Mathf.Clamp(gold, 0, 99999999));
        LabelPoint.text = Mathf.Clamp(point, 0, 99999999).ToString();
        PopupLabelPoint.text = string.Format("獲得強化Pt[0b7a02]{0}[-]Pt",Mathf.Clamp(point, 0, 99999999));

        // Shows the current count against the cap, for example 3/10.
        LabelSelectNum.text = string.Format("[ffd11b]{0}[-]/{1}", SaleList.Count, _max);
    }

    /// <summary>
    /// Walks only the cells that currently exist under UIGrid and resets their selection number. If
    /// SaleList is [A, B] and A is removed, B's cell changes from 2 to 1 and A's cell to 0.
    /// </summary>
    private void refreshSaleList()
    {
        for (int i = 0; i < UIGrid.transform.childCount; ++i)
        {
            Transform trans = UIGrid.transform.GetChild(i);
            UnitBaseController controller = trans.GetComponent<UnitBaseController>();
            UnitSimpleModel model = controller.UnitModel;

            controller.SaleIdx = SaleList.IndexOf(model) + 1;
            controller.Init();
        }
    }

    /// <summary>
    /// True as soon as any selected unit has master rarity 4 or higher. Units without master data
    /// are ignored.
    /// </summary>
    private bool hasFourStarUnit()
    {
        foreach (UnitSimpleModel model in SaleList)
        {
            if (model.unitMst != null && model.unitMst.rarity >= 4)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The Sale button is active only with at least one selection and no long press in progress.
    /// Both the collider and the tint follow that state.
    /// </summary>
    public void CheckSaleButton()
    {
        if (SaleList.Count > 0 && !LongPressTrigger.isAnElementPressed)
        {
            SaleButton.collider.enabled = true;
            SaleButton.GetComponentInChildren<UISprite>().color = Color.white;
            SaleLabel.GetComponent<UIGradientLabel>().color = Color.white;
        }
        else
        {
            SaleButton.collider.enabled = false;
            SaleButton.GetComponentInChildren<UISprite>().color = disableColor;
            SaleLabel.GetComponent<UIGradientLabel>().color = disableColor;
        }
    }

    /// <summary>
    /// Goes back to the unit top page with a clean load.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitTopPretask(false));
    }

    /// <summary>
    /// A mask of LAYER_NONE means a sale popup is already being opened, so repeat clicks are
    /// ignored. The mask is set to NONE while a window is chosen, then to 2dPOPUP so only popup
    /// widgets receive input.
    /// </summary>
    public void OnSaleButtonClicked()
    {
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_NONE))
        {
            return;
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }

        // Enhanced or limit-broken units without any rarity-4+ unit get the attention popup. Any
        // rarity-4+ unit gets the alert, which also shows LabelAttention when enhanced units are
        // included. For example, a rarity-5 unit with LimitBreakLevel 1 shows the alert plus the
        // label. All other selections go straight to the confirm popup.
        if (CheckUnionUnit() && !hasFourStarUnit())
        {
            if (AttentionWindow != null)
            {
                AttentionWindow.SetActive(true);
            }
        }
        else
        {
            if (hasFourStarUnit() && AlertWindow != null)
            {
                if (CheckUnionUnit())
                {
                    LabelAttention.gameObject.SetActive(true);
                }

                AlertWindow.SetActive(true);
            }
            else if (ConfirmWindow != null)
            {
                refreshUnitsInConfirmWindow();
                ConfirmWindow.SetActive(true);
            }
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Shared by Cancel and attention NO. It hides the confirm and attention windows and returns
    /// input to the Default layer and the footer menu.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }

        if (AttentionWindow != null)
        {
            AttentionWindow.SetActive(false);
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Same as cancel for the alert path, and it also hides the extra attention label the alert may
    /// have shown.
    /// </summary>
    public void OnAlertCancelButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }

        if (AlertWindow != null)
        {
            AlertWindow.SetActive(false);
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        }

        LabelAttention.gameObject.SetActive(false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Sends the sale. Selected ids are collected as strings in selection order. Matching entries
    /// in the SummonResultModel get their sell unitDataId set to 0, so that list no longer points
    /// at the sold units.
    /// </summary>
    public void OnOKButtonClicked()
    {
        SummonResultModel model = Singleton<DataBase>.Instance.GetModel<SummonResultModel>();
        var unitIds = new string[SaleList.Count];
        for (int i = 0; i < SaleList.Count; ++i)
        {
            unitIds[i] = SaleList[i].unitDataId.ToString();

            if (model != null)
            {
                foreach (UnitMstModel mst in model.summonResultUnitList)
                {
                    if (mst.sellInfo.unitDataId == SaleList[i].unitDataId)
                    {
                        mst.sellInfo.unitDataId = 0;
                    }
                }
            }
        }

        GroupConnectionTask task = new GroupConnectionTask();
        // The first request's callback closes every sale popup, adds the returned rewards to the
        // local UserDataModel and clears the selection.
        task.AddRequestToServer<UnitSellUnitRequest, UnitSellResultModel>((UnitSellResultModel result) =>
        {
            if (ConfirmWindow != null)
            {
                ConfirmWindow.SetActive(false);
            }

            if (AlertWindow != null)
            {
                AlertWindow.SetActive(false);
            }

            if (AttentionWindow != null)
            {
                AttentionWindow.SetActive(false);
            }

            UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            // Updating the local totals lets the following reset show the new medal, gold and
            // point balances.
            userData.virtualMoney += result.sellResult.virtualMoney;
            userData.medal += result.sellResult.medal;
            userData.unitGrowthPoint += result.sellResult.unitGrowthPoint;
            SaleList.Clear();
            CheckSaleButton();
        }, false).SetUnitIds(unitIds);

        // Runs after the sell request (IN_ORDER). It shows the commit window and rebuilds the grid
        // through reset. The camera mask stays on popups until the Back button closes the commit
        // window.
        task.AddRequestToServer<UnitGetUnitListRequest, UnitListModel>((UnitListModel unitList) =>
        {
            if (CommitWindow != null)
            {
                CommitWindow.SetActive(true);
            }
            reset();

        }, ConnectionTask.IN_ORDER);

        task.Enqueue(PageSwitchManager.Effect.Loading);
    }

    /// <summary>
    /// Moves from the rarity alert to the confirm popup. The camera mask stays on the popup layer.
    /// </summary>
    public void OnAlertOKButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            refreshUnitsInConfirmWindow();
            ConfirmWindow.SetActive(true);
        }

        if (AlertWindow != null)
        {
            AlertWindow.SetActive(false);
        }
    }

    /// <summary>
    /// A stored -1 means the player never switched, so propertyIndex keeps its default of 0.
    /// Otherwise the saved index is applied to every existing cell.
    /// </summary>
    public void SetSkillPreferences()
    {
        //register properties chosen by player
        int lastPreference = PlayerPrefs.GetInt("unit_sale_page_preference", -1);

        if (lastPreference == -1)
        {
            return;
        }

        propertyIndex = lastPreference;

        UnitBaseController[] units = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController unit in units)
        {
            unit.showType = UnitBaseController.DisplayProperties[lastPreference];
            unit.Init();
        }
    }

    /// <summary>
    /// Cycles the shown property. For example, with 3 properties index 2 wraps to 0. Cells created
    /// later pick up propertyIndex in onInitializeScrollItem.
    /// </summary>
    public void OnSwitchButtonClicked(GameObject sender)
    {
        propertyIndex = (propertyIndex + 1) % UnitBaseController.DisplayProperties.Length;
        UnitBaseController[] units = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController unit in units)
        {
            unit.showType = UnitBaseController.DisplayProperties[propertyIndex];
            unit.Init();
        }

        PlayerPrefs.SetInt("unit_sale_page_preference", propertyIndex);
    }

    /// <summary>
    /// Ignored while input is locked (NONE) or a popup is open (2DPOPUP). Otherwise input is
    /// locked, the sort indicator model is flagged, and the sort page opens additively over this
    /// one with footer events off. Update re-enables the sort collider once the mask is back to
    /// Default.
    /// </summary>
    public void OnSortButtonClicked()
    {
        if (NGUICamera != null)
        {
            if (NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_NONE) || NGUICamera.GetComponent<UICamera>().eventReceiverMask == (1 << Config.LAYER_2DPOPUP))
            {
                return;
            }
        }

        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }
        SortButton.GetComponent<BoxCollider>().enabled = false;

        UnitSortIndicatorModel unitSortIndicator = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        if (unitSortIndicator == null)
        {
            unitSortIndicator = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        }
        unitSortIndicator.unitSortIndicator = true;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitSortIndicator);
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Moves from the attention popup to the confirm popup. Unlike the alert path, neither window
    /// is null-checked.
    /// </summary>
    public void OnAttentionOKButtonClicked()
    {
        AttentionWindow.SetActive(false);
        ConfirmWindow.SetActive(true);
        refreshUnitsInConfirmWindow();
    }

    /// <summary>
    /// Receives the sort page's choice as an int array of at least two keys. The keys are applied
    /// and kept for later resets, and the grid is rebuilt only when UIGrid has a UIWrapContent.
    /// </summary>
    public void ExecuteSortMessage(object param)
    {
        int[] parameters = (int[])param;
        UIUnitSortUtility.SortUnits(parameters[0], parameters[1]);
        lastSortParameters = parameters;

        UIWrapContent content = UIGrid.GetComponent<UIWrapContent>();
        if (content != null)
        {
            content.RemoveOnMove();
            reset();
        }
    }

    /// <summary>
    /// Closes the post-sale commit window and gives input back to the page and the footer.
    /// </summary>
    public void OnBackButtonClicked()
    {
        if (CommitWindow != null)
        {
            CommitWindow.SetActive(false);
        }

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << UnityEngine.LayerMask.NameToLayer("Default");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Clears the selection and zeroes the reward labels. It reapplies the last sort and then, if
    /// the user and unit list models both exist, destroys the current cells and builds a fresh set
    /// from the top. If either model is missing, it returns after the label reset and leaves the
    /// grid as it was.
    /// </summary>
    private void reset()
    {
        SaleList.Clear();
        LabelMedal.text = "0";
        PopupLabelMedal.text = string.Format("獲得メダル[ff0000]{0}[-]個", 0);
        LabelGold.text = "0";
        PopupLabelGold.text = string.Format("獲得ゴールド[ff0000]{0}[-]G", 0);
        LabelPoint.text = "0";
        PopupLabelPoint.text = string.Format("獲得強化Pt[ff0000]{0}[-]Pt", 0);
        LabelSelectNum.text = string.Format("[ffd11b]{0}[-]/{1}", _now, _max);

        if (lastSortParameters != null && lastSortParameters.Length >= 2)
        {
            UIUnitSortUtility.SortUnits(lastSortParameters[0], lastSortParameters[1]);
        }

        UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();

        if (userData == null || unitList == null)
        {
            return;
        }

        LabelCurrentMedal.text = Mathf.Clamp(userData.medal, 0, 99999999).ToString();
        LabelCurrentGold.text = Mathf.Clamp(userData.virtualMoney, 0, 99999999).ToString();
        LabelCurrentPoint.text = Mathf.Clamp(userData.unitGrowthPoint, 0, 99999999).ToString();
        // Counts every owned unit (unitList.Length) against the player's unit limit, not only the
        // visible ones.
        LabelUnit.text = string.Format("[FFFF00]{0}[-]/{1}", unitList.unitList.Length.ToString(), userData.maxUnit);
        for (int i = 0; i < UIGrid.transform.childCount; ++i)
        {
            GameObject go = UIGrid.transform.GetChild(i).gameObject;

            // Only active children are removed. Each is deactivated first so it disappears at
            // once, because Unity's Destroy takes effect only at the end of the frame.
            if (go.activeSelf)
            {
                go.SetActive(false);
                UnityEngine.GameObject.Destroy(go);
            }
        }

        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panel.transform.localPosition = panelPosition;
        panel.clipRange = panelClipRange;

        UIWrapContent wrapContent = UIGrid.GetComponent<UIWrapContent>();
        // Creates no more cells than there are visible units. For example, 3 visible units with
        // maxVisibleCount 20 gives 3 cells.
        int maxVisibleCount = wrapContent.maxVisibleCount;
        if (unitList.VisibleLength < maxVisibleCount)
        {
            maxVisibleCount = unitList.VisibleLength;
        }

        wrapContent.maxCount = unitList.VisibleLength;
        wrapContent.onInitializeItem = onInitializeScrollItem;

        for (int i = 0; i < maxVisibleCount; i++)
        {
            GameObject go = CreateScrollItem();

            if (go != null)
            {
                // Passes -1 as the wrap index since this call does not come from the wrap content,
                // and i as the data index.
                onInitializeScrollItem(go, -1, i);
                go.SetActive(true);
            }
        }

        // Repositioning one frame later runs after the destroyed cells are actually gone, so the
        // grid lays out only the new ones.
        Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
        {
            UIGrid.GetComponent<UIGrid>().repositionNow = true;
            wrapContent.Restart();
        });
        updateSellInfo();
        CheckSaleButton();
    }

    /// <summary>
    /// Makes a cell unselectable by removing its click binding, shows the overlay with the reason
    /// text and switches its tap sound to the error effect.
    /// </summary>
    public void DisableUnit(GameObject UnitBase, string message)
    {
        UnitBaseController controller = UnitBase.GetComponent<UnitBaseController>();
        UnregistUIButton(UnitBase);
        controller.DisableLabel.text = message;
        controller.DisableSprite.SetActive(true);
        CustomUIPlaySound sound = controller.GetComponent<CustomUIPlaySound>();
        if (sound != null)
        {
            sound.audioClip = Singleton<SoundManager>.Instance.GetSE("error01");
        }
    }

    /// <summary>
    /// Restores the click binding to OnUnitSelected on this controller, clears the overlay and uses
    /// the normal tap sound.
    /// </summary>
    public void EnableUnit(GameObject unit)
    {
        UnitBaseController controller = unit.GetComponent<UnitBaseController>();
        RegistUIButton(unit, base.gameObject, "OnUnitSelected", UIButtonMessage.Trigger.OnClick, 0.1f);
        controller.DisableLabel.text = string.Empty;
        controller.DisableSprite.SetActive(false);
        CustomUIPlaySound sound = controller.GetComponent<CustomUIPlaySound>();
        if (sound != null)
        {
            sound.audioClip = Singleton<SoundManager>.Instance.GetSE("push01");
        }
    }
     
    /// <summary>
    /// Fills a created or recycled cell with the visible unit at realIndex. Its selection flag and
    /// number are read back from SaleList, so a reused cell shows the right state. Units in a
    /// party, leaders and major-character units are disabled, checked in that order, so only the
    /// first matching reason is shown.
    /// </summary>
    private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (go == null)
        {
            return;
        }

        UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        if (unitList == null)
        {
            return;
        }

        // Indexes outside 0..VisibleLength-1 leave the cell untouched apart from a warning.
        if (realIndex < 0 || realIndex >= unitList.VisibleLength)
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }

        // set unit
        UnitBaseController controller = go.GetComponent<UnitBaseController>();
        if (controller != null)
        {
            UnitSimpleModel model = unitList.GetVisibleItem(realIndex);
            controller.UnitModel = model;
            controller.isInSale = SaleList.Contains(model);
            controller.SaleIdx = SaleList.IndexOf(model) + 1;
            controller.showType = UnitBaseController.DisplayProperties[propertyIndex];
            controller.Init();

            if (model.includeParty == true)
            {
                DisableUnit(controller.gameObject, string.Format("売却不可{0}{1}", Environment.NewLine, "（パーティ加入中）"));
            }
            else if (model.isLeader == 1)
            {
                DisableUnit(controller.gameObject, string.Format("売却不可{0}{1}", Environment.NewLine, "（リーダー）"));
            }
            else if (model.unitMst.majorCharacter == 1)
            {
                DisableUnit(controller.gameObject, string.Format("売却不可{0}{1}", Environment.NewLine, "（ストーリー）"));
            }
            else
            {
                EnableUnit(controller.gameObject);
            }
        }

        // enable gameObject
        go.SetActive(true);
    }

    /// <summary>
    /// PopupGrid holds fixed slot children. Their contents are destroyed, then one non-clickable
    /// cell copy is placed in slot i for each selected unit. This needs at least SaleList.Count
    /// slots. The copies are moved to the 2DPOPUP layer so they match the popup camera mask.
    /// </summary>
    private void refreshUnitsInConfirmWindow()
    {
        if (ConfirmWindow == null)
        {
            return;
        }

        foreach (Transform child in PopupGrid.transform)
        {
            foreach (Transform con in child)
            {
                Destroy(con.gameObject);
            }
        }

        for (int i = 0; i < SaleList.Count; ++i)
        {
            Transform tableTrans = PopupGrid.transform.GetChild(i);
            GameObject go = NGUITools.AddChild(tableTrans.gameObject, UnitBase);
            GameObjectUtility.Reset(go);
            go.collider.enabled = false;
            UnitBaseController controller = go.GetComponent<UnitBaseController>();
            controller.UnitModel = SaleList[i];
            controller.Init();
            go.SetActive(true);
            LayerManager.ChangeLayerRecursively(go.transform, Config.LAYER_2DPOPUP);
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Detects enhanced units by instantiating a cell per selected unit under PopupGrid and reading
    /// the levels its Init computes. These copies stay there until refreshUnitsInConfirmWindow next
    /// clears the slots.
    /// </summary>
    private bool CheckUnionUnit()
    {
        bool isUnionUnit = false;
        //popupwindow
        for (int i = 0; i < SaleList.Count; ++i)
        {
            Transform tableTrans = PopupGrid.transform.GetChild(i);
            GameObject go = NGUITools.AddChild(tableTrans.gameObject, UnitBase);
            GameObjectUtility.Reset(go);
            go.collider.enabled = false;
            UnitBaseController controller = go.GetComponent<UnitBaseController>();
            controller.UnitModel = SaleList[i];
            controller.Init();
            // Any extend level or limit break above 0 counts. For example, extendHpLv 0 with
            // LimitBreakLevel 2 makes the result true.
            if (controller.extendHpLv > 0 || controller.extendAttackLv > 0 || controller.extendDefenseLv > 0 || controller.LimitBreakLevel > 0)
            {
                isUnionUnit = true;
            }
        }

        if (isUnionUnit)
        {
            return true;
        }

        return false;
    }
}
