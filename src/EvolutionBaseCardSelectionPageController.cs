/*
 * Builds a scrolling grid of unit cards from the visible entries of the unit list model, so the
 * player can pick the base unit for evolution. The pick is stored as the selected-unit model
 * before moving to the material selection page. OnEnable clears the grid, sizes a wrap-content
 * pool to the visible rows and fills each pooled card through onInitializeScrollItem, which
 * enables or disables the card from its evolution target and a story check. The saved display
 * property and the atlas are applied only after that. The sort button opens an additive sort page,
 * and ExecuteSortMessage re-sorts the units and rebuilds the grid by calling OnEnable again.
 */
using UnityEngine;

public class EvolutionBaseCardSelectionPageController : UIControllerBase
{
    public UICamera NGUICamera;
    public GameObject UnitBase;
    public GameObject UIGrid;
    public GameObject SwitchButton;
    public GameObject SortButton;
    public GameObject BgTexture;

    UserDataModel user;
    /// <summary>
    /// Captured once in Awake so that each rebuild in OnEnable puts the scroll panel back to its
    /// starting position and clip range.
    /// </summary>
    Vector3 panelPosition;
    Vector4 panelClipRange;
    /// <summary>
    /// Index into UnitBaseController.DisplayProperties for what every card shows; it is shared by
    /// the switch button, the saved preference and card initialization, and it starts at 0.
    /// </summary>
    int propertyIndex = 0;

    void Awake()
    {
        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panelPosition = panel.transform.localPosition;
        panelClipRange = panel.clipRange;

        // During the first evolution tutorial the switch and sort buttons get no click handlers.
        if (!TutorialManager.IsFirstEvolution())
        {
            if (SwitchButton != null)
            {
                RegistUIButton(SwitchButton, "OnSwitchButtonClicked");
            }
            if (SortButton != null)
            {
                RegistUIButton(SortButton, "OnSortButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
            }
        }
    }

    void Update()
    {
        // The sort collider is on only while the camera's event mask is exactly the default layer,
        // so it stays off for as long as OnSortButtonClicked's change of the mask is in place.
        if (NGUICamera != null && NGUICamera.GetComponent<UICamera>().eventReceiverMask.value == 1 << Config.LAYER_DEFAULT)
        {
            SortButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            SortButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

    void OnEnable()
    {
        NGUICamera.gameObject.SetActive(true);

        // The camera is already active here; without a card prefab the grid is left as it was.
        if (UnitBase == null)
        {
            return;
        }

        user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        if (user == null || unitList == null)
        {
            return;
        }

        // Destroy only takes effect at the end of the frame, so the count stays stable during this
        // loop. Deactivating the cards keeps GetComponentsInChildren in SetSkillPreferences from
        // finding the old cards in this same frame.
        for (int i = 0; i < UIGrid.transform.childCount; ++i)
        {
            GameObject child = UIGrid.transform.GetChild(i).gameObject;
            child.SetActive(false);
            GameObject.Destroy(child);
        }

        if (TutorialManager.IsFirstEvolution())
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);

            // 覚醒する進化先ベースに進化しないキャラクターを選ばせないために、
            // 進化先ベースをすべて進化不可にする
            unitList.unitList[0].unitMst.evolutionUnitId = 0;
            unitList.unitList[1].unitMst.evolutionUnitId = 0;
            unitList.unitList[2].unitMst.evolutionUnitId = 0;
            unitList.unitList[3].unitMst.evolutionUnitId = 0;
        }

        UIPanel panel = NGUITools.FindInParents<UIPanel>(UIGrid);
        panel.transform.localPosition = panelPosition;
        panel.clipRange = panelClipRange;

        UIWrapContent wrap = UIGrid.GetComponent<UIWrapContent>();
        UIGrid grid = UIGrid.GetComponent<UIGrid>();
        // Rows that fit the clip height, rounded up, plus one row; for example, a clip height of
        // 500 and a cell height of 120 give ceil(4.17) = 5, plus 1 = 6 rows.
        int maxVisibleRow = (int)System.Math.Ceiling((double)(panel.clipRange.w / grid.cellHeight)) + 1;
        wrap.maxVisibleCount = maxVisibleRow * 4; // 横に4枠ならんでいるので、4倍して列可視数にする
        int visiblecount = wrap.maxVisibleCount;
        // With 6 rows the pool holds 24 cards, but if only 10 units are visible, only 10 cards are
        // created.
        if (unitList.VisibleLength < visiblecount)
        {
            visiblecount = unitList.VisibleLength;
        }
        // maxCount covers every visible unit, so the wrap content can recycle the pooled cards
        // across the whole list through onInitializeScrollItem.
        wrap.maxCount = unitList.VisibleLength;
        wrap.onInitializeItem = onInitializeScrollItem;
        for (int i = 0; i < visiblecount; i++)
        {
            GameObject item = CreateScrollItem();
            if (item != null)
            {
                // The initial fill passes -1 as the wrap index, which the initializer does not
                // use, and i as the position in the visible unit list.
                onInitializeScrollItem(item, -1, i);
                item.SetActive(true);
            }
        }

        // The grid is laid out first and the wrap content is then restarted over the new children.
        UIGrid.GetComponent<UIGrid>().repositionNow = true;
        wrap.Restart();

        // ユーザ設定の取得と反映は一番最後に行う
        SetSkillPreferences();
        SetAtlasTexture();

        UITexture bg = BgTexture.GetComponent<UITexture>();
        // The background is loaded only while the texture is still empty, so later rebuilds keep
        // the texture that is already set.
        if (bg != null && bg.mainTexture == null)
        {
            TextureModel background = TextureListModel.GetTextureModel("party_edit_page", "bg_party.jpg");
            if (background != null)
            {
                bg.mainTexture = background.Texture;
            }
        }
    }

    public GameObject CreateScrollItem()
    {
        return NGUITools.AddChild(UIGrid, UnitBase);
    }

    public void OnBaseSelectButtonClicked(GameObject sender)
    {
        // A new selected-unit model is stored on every click, holding both the card object and its
        // unit model.
        UnitSelectedModel unitData = ScriptableObject.CreateInstance<UnitSelectedModel>();
        unitData.unit = sender;
        unitData.unitModel = sender.GetComponent<UnitBaseController>().UnitModel;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitData);
        
        if (TutorialManager.IsFirstEvolution())
        {
            TutorialManager.ppt_id ++;
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EnvolutionMaterialCardSelectionPagePretask(), null);
    }

    public void SetSkillPreferences()
    {
        // -1 means no preference was saved, so propertyIndex keeps its current value and the cards
        // keep what they showed at initialization.
        int pref = PlayerPrefs.GetInt("evolution_base_card_selection_page_preference", -1);
        if (pref == -1)
        {
            return;
        }

        propertyIndex = pref;
        UnitBaseController[] items = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController item in items)
        {
            item.showType = UnitBaseController.DisplayProperties[pref];
            item.Init();
        }
    }

    public void OnSwitchButtonClicked(GameObject sender)
    {
        // Cycles through the display properties and wraps after the last one; with 3 properties
        // the index goes 0, 1, 2, 0.
        propertyIndex = (propertyIndex + 1) % UnitBaseController.DisplayProperties.Length;
        UnitBaseController[] items = UIGrid.transform.GetComponentsInChildren<UnitBaseController>();
        foreach (UnitBaseController item in items)
        {
            item.showType = UnitBaseController.DisplayProperties[propertyIndex];
            item.Init();
        }
        // Saved under the same key that SetSkillPreferences reads, so the choice is applied again
        // on the next rebuild.
        PlayerPrefs.SetInt("evolution_base_card_selection_page_preference", (int)propertyIndex);
    }

    public void OnSortButtonClicked()
    {
        // ユニット並び変え中、UIの他ボタンをスクロールを邪魔しないように無効化
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        // The collider is also turned off right away, and Update keeps it off now that the mask is
        // no longer the default layer.
        SortButton.GetComponent<BoxCollider>().enabled = false;

        //ユニット並び変えモーダルシーンを開く。
        UnitSortIndicatorModel unitSortIndicator = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
        // A stored sort indicator model is reused; a new one is created only when none has been
        // stored yet.
        if (unitSortIndicator == null)
        {
            unitSortIndicator = ScriptableObject.CreateInstance("UnitSortIndicatorModel") as UnitSortIndicatorModel;
        }
        unitSortIndicator.unitSortIndicator = true;
        Singleton<DataBase>.Instance.SetModel<UnitSortIndicatorModel>(unitSortIndicator);
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sort_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    public void ExecuteSortMessage(object param)
    {
        // param must be an int array with at least two values, and they are passed in order to
        // SortUnits. After that, RemoveOnMove and OnEnable rebuild the grid in the new order.
        int[] sort = (int[])param;
        UIUnitSortUtility.SortUnits(sort[0], sort[1]);

        UIWrapContent target = UIGrid.GetComponent<UIWrapContent>();
        if (target != null)
        {
            target.RemoveOnMove();
            OnEnable();
        }
    }

    #region 特定ユニットのみ選択可能になる暫定措置
    /// <summary>
    /// Returns true only when the master's majorCharacter is 1 and the id is 50002 while
    /// user.questId is 10018 or lower; every other listed id and the default case return false. It
    /// relies on user having been set by OnEnable.
    /// </summary>
    bool isMajorCharacter(UnitSimpleModel model)
    {
        if (model.unitMst.majorCharacter != 1 )
        {
            return false;
        }

        switch (model.unitMstId) {
            case 50001:
                return false;
            case 50002:
                return user.questId <= 10018;
            case 50003:
                return false;
            case 50004:
                return false;
            case 50005:
                return false;
            default:
                return false;
        }
    }

    void disableUnit(GameObject unit, string message)
    {
        // Removing the click handler makes the card unselectable, and the overlay with the message
        // shows why.
        UnregistUIButton(unit);
        UnitBaseController c = unit.GetComponent<UnitBaseController>();
        c.DisableLabel.text = message;
        c.DisableSprite.SetActive(true);
    }

    void enableUnit(GameObject unit)
    {
        // Pooled cards are reused for different units, so enabling has to clear the message and
        // the overlay that an earlier disableUnit call may have left.
        RegistUIButton(unit, "OnBaseSelectButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        UnitBaseController c = unit.GetComponent<UnitBaseController>();
        c.DisableLabel.text = string.Empty;
        c.DisableSprite.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Runs for the initial fill and again whenever the wrap content recycles a card; realIndex is
    /// the position in the visible unit list, and wrapIndex is not used.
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

        // Indices outside the visible list are logged and skipped, which leaves the card showing
        // its previous content.
        if (realIndex < 0 || realIndex >= unitList.VisibleLength)
        {
            Debug.LogWarning("real index is out of range. " + realIndex);
            return;
        }

        UnitBaseController controller = go.GetComponent<UnitBaseController>();
        if (controller == null)
        {
            return;
        }
        UnitSimpleModel model = unitList.GetVisibleItem(realIndex);

        controller.UnitModel = model;
        controller.showType = UnitBaseController.DisplayProperties[propertyIndex];
        controller.Init();

        // {0} receives a line break so that the reason appears on a second line; the tutorial text
        // leaves out the parenthesized reason.
        var message = TutorialManager.IsFirstEvolution() ? "覚醒不可{0}" : "覚醒不可{0}（覚醒済み）";
        // A unit with no evolution target is disabled first, otherwise the story check may still
        // disable it, and only a unit that passes both checks gets a click handler.
        if (model.unitMst.evolutionUnitId == 0)
        {
            disableUnit(go, string.Format(message, System.Environment.NewLine));
        }
        else if (isMajorCharacter(model))
        {
            disableUnit(go, string.Format("覚醒不可{0}（ストーリー）", System.Environment.NewLine));
        }
        else
        {
            enableUnit(go);
        }
    }
}
