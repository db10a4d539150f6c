/*
 * Static helpers that decide the footer menu's state and apply it. SetFooterMenuRuntime maps a
 * page name onto the shared FooterMenuRuntimeModel, and the tutorial methods adjust that model.
 * SetFooterMenu and the other controller methods push the state onto the scene's
 * FooterMenuPageController, which is found on first use and cached in a static field. Writes to
 * the model show nothing until a method that touches the controller runs, so callers set the model
 * first and then call SetFooterMenu. The class also refreshes the area field summaries from the
 * server.
 */
using UnityEngine;

/// <summary>
/// フッターメニューコントローラの静的メソッド
/// Enum values are implicitly sequential from Home = 0, so inserting a member shifts every later
/// value; append new types to keep stored or serialized values stable.
/// </summary>
public static class FooterMenuUtility
{
	/// <summary>
	/// TypeHome to TypeOther reuse the values 0 to 5, so each equals its root member, for example
	/// TypeQuest == Quest. Counting on from Other = 5 gives QuestStory 6 and OtherCredit 26.
	/// </summary>
	public enum FooterType
	{
		// root
		Home	= 0,
		Quest,
		Unit,
		Summon,
		Shop,
		Other,
		// quest submenu
		QuestStory,
		QuestArea,
		QuestDaily,
		QuestCompetition,
		// unit submenu
		UnitComposition,
		UnitEnhancement,
		// summon submenu
		SummonCard,
		SummonMonthly,
		SummonCharacter,
		// other submenu
		OtherUserInfo,
		OtherGuide,
		OtherMission,
		OtherItem,
		OtherHelp,
		OtherGift,
		OtherSetting,
		OtherPictorial,
		OtherSerial,
		OtherInvite,
		OtherFriend,
		OtherCredit,
		/// <summary>
		/// フッタメニュー種別変更
		/// </summary>
		TypeHome = 0,
		TypeQuest = 1,
		TypeUnit = 2,
		TypeSummon = 3,
		TypeShop = 4,
		TypeOther = 5
	};

    /// <summary>
    /// フッター：クエスト詳細ボタン
    /// </summary>
    public enum QuestButtonType
    {
        /// <summary>
        /// These values are numbered on their own and not taken from FooterType: Story is 0 here,
        /// but QuestStory is 6 there.
        /// </summary>
        Story = 0,
        Daily = 1,
        Competition = 2
    }

    /// <summary>
    /// フッター：パーティーボタン
    /// </summary>
    public enum UnitButtonType
    {
        /// <summary>
        /// The values are explicit, and UnitList is 3 ahead of Evolution at 4, which is not the
        /// order of the Unit sub-menu flags in FooterMenuRuntimeModel.
        /// </summary>
        Composition = 0,
        Enhancement = 1,
        Union = 2,
        UnitList = 3,
        Evolution = 4,
        Sale = 5
    }

    /// <summary>
    /// フッター：その他ボタン
    /// </summary>
    public enum OtherButtonType
    {
        /// <summary>
        /// The values 0 to 13 follow the same order as the fourteen OtherSubMenu flags in
        /// FooterMenuRuntimeModel.
        /// </summary>
        UserInfo = 0,
        Guide = 1,
        Item = 2,
        DataTransfer = 3,
        Story = 4,
        Help = 5,
        Mission = 6,
        Sound = 7,
        Pictorial = 8,
        Serial = 9,
        Invite = 10,
        Friend = 11,
        Agreement = 12,
        Credit = 13
    }

    /// <summary>
    /// フッターの非表示化
    /// </summary>
    public static void UnsetFooterMenu()
    {
        // The footer layer is reset and stored first. SwitchPageTask then runs only while the
        // footer root is shown. Here the controller is searched for on each call instead of being
        // taken from the cache.
        SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        var footerObj = GameObjectUtility.GetACertainComponentAsGameObject<FooterMenuPageController>();
        if (footerObj != null && footerObj.GetComponent<FooterMenuPageController>().PrefabRoot.activeSelf)
        {
            footerObj.GetComponent<FooterMenuPageController>().SwitchPageTask();
        }
    }
    /// <summary>
    /// Filled by getFooterController. Unity's overloaded == treats a destroyed controller as null,
    /// so a controller lost with its scene is looked up again on the next call.
    /// </summary>
    static FooterMenuPageController FooterController;

    /// <summary>
    /// コントロールを取得
    /// </summary>
    static void getFooterController()
    {
        // コントローラがヌルなら取得を行う
        if (FooterController == null)
        {
            // If no controller exists, the cache stays null and every caller that checks it does
            // nothing.
            var footerObj = GameObjectUtility.GetACertainComponentAsGameObject<FooterMenuPageController>();
            if (footerObj != null)
            {
                FooterController = footerObj.GetComponent<FooterMenuPageController>();
            }
        }
    }


    /// <summary>
    /// モデルデータ変更
    /// </summary>
    public static void SetFooterMenuRuntime(string nextPage)
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        // Every case writes all six flags and both types, so nothing carries over from the
        // previous page. A page that is not listed falls to default, which hides both the menu and
        // the open button. Example: unit_detail_page gives only the open button and TypeUnit.
        runtimeModel.PageName = nextPage;
        switch (nextPage)
        {
            // ホーム
            case "home_page":
            // These two pages are the only ones that show the bottom buttons directly, without the
            // open button, and the only ones that set DispHomePageButton.
            case "login_bonus_list_page":
                {
                    runtimeModel.IsFooterMenu = true; 
                    runtimeModel.IsFooterOpenButton = false;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = true; 

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeHome;
                    runtimeModel.CurrentType = FooterType.TypeHome;
                    break;
                }
            // クエスト
            case "area_page":
            case "quest_selection_page":
            case "events/event_quest_top_page":
            case "events/event_quest_detail_page":
            case "events/daily_quest_detail_page":
            case "friend_select_page":
                {
                    // The feature pages hide the bottom buttons and show only the open button.
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeQuest;
                    runtimeModel.CurrentType = FooterType.TypeQuest;
                    break;
                }
            // ユニット
            case "party_edit_page":
            case "party_select_page":
            case "unit_top_page":
            case "enhancement_base_card_selection_page":
            case "enhancement_page":
            case "evolution_base_card_selection_page":
            case "evolution_material_page":
            case "evolution_material_card_selection_page":
            case "unit_list_page":
            case "unit_sale_page":
            case "unit_union_page":
            case "unit_detail_page":
                {
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeUnit;
                    runtimeModel.CurrentType = FooterType.TypeUnit;
                    break;
                }
            // 召喚
            case "summon_top_page":
                {
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeSummon;
                    runtimeModel.CurrentType = FooterType.TypeSummon;
                    break;
                }
            // ショップ
            case "shop_top_page":
                {
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeShop;
                    runtimeModel.CurrentType = FooterType.TypeShop;
                    break;
                }
            // その他
            case "menu_agreement_page":
            case "menu_credit_page":
            case "menu_invitation_page":
            case "menu_link_page":
            case "menu_migration_publication_page":
            case "menu_migration_enter_page":
            case "menu_playerinfo_page":
            case "menu_serial_code_page":
            case "menu_setting_page":
            case "menu_story_page":
            case "menu_unitlist_page":
            case "mission_top_page":
            case "mission_history_page":
            case "mission_history_detail_page":
            case "friend_list_page":
            case "friend_notice_page":
            case "friend_search_result_page":
            case "item_list_page":
            case "pentagram_page":
                {
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false;   

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeOther;
                    runtimeModel.CurrentType = FooterType.TypeOther;

                    break;
                }
            // present_box_page shows the open button like the feature pages but keeps the home
            // type.
            case "present_box_page":
                {
                    runtimeModel.IsFooterMenu = false;
                    runtimeModel.IsFooterOpenButton = true;
                    runtimeModel.IsFooterSubMenu = false;

                    runtimeModel.DispFooterMenu = false;
                    runtimeModel.DispFooterSubMenu = false;
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeHome;
                    runtimeModel.CurrentType = FooterType.TypeHome;

                    break;
                }

            // デフォルト
            default:
                {
                    runtimeModel.IsFooterMenu = false; 
                    runtimeModel.IsFooterOpenButton = false;
                    runtimeModel.IsFooterSubMenu = false; 

                    runtimeModel.DispFooterMenu = false; 
                    runtimeModel.DispFooterSubMenu = false; 
                    runtimeModel.DispHomePageButton = false;

                    // 初期画面通知
                    runtimeModel.DefaultType = FooterType.TypeHome;
                    runtimeModel.CurrentType = FooterType.TypeHome;
                    break;
                }
        }

        // This runs after the page mapping, so every page change resets the per-button flags and
        // undoes any restriction a tutorial method set.
        setTutorial();
    }


    /// <summary>
    /// フッター設置
    /// </summary>
    public static void SetFooterMenu()
    {
        // The stored layer is applied before any button state. If neither IsFooterMenu nor
        // IsFooterOpenButton is set, the footer objects stay exactly as they were, except for the
        // layer.
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();
        // フッター表示制御
        if(runtimeModel.IsFooterDisable)
        {
            return;
        }

        getFooterController();
        if (FooterController != null)
        {
            ChangeFooterMenuLayer(runtimeModel.FooterLayer);

            // フッターメニュー
            if(runtimeModel.IsFooterMenu || runtimeModel.IsFooterOpenButton)
            {
                if (runtimeModel.IsFooterMenu)
                {
                    FooterController.FooterMenuBottomButtonsAppear();
                }
                // With the open button on, the footer root is forced active, the open button is
                // shown and the close button is hidden. Otherwise only the open button is switched
                // off and the close button is hidden.
                if (runtimeModel.IsFooterOpenButton)
                {
                    // PrefabRoot非表示状態なら表示
                    if (!FooterController.PrefabRoot.activeSelf)
                    {
                        FooterController.PrefabRoot.SetActive(true);
                    }

                    // フッター開くボタン表示
                    FooterController.SetOpenButtonStatus(true);

                    // フッター閉じるボタン非表示
                    if (FooterController.CloseButton.activeSelf)
                    {
                        FooterController.CloseButton.SetActive(false);
                    }

                }
                else
                {
                    // フッター開くボタン非表示
                    FooterController.SetOpenButtonStatus(false);

                    // フッター閉じるボタン非表示
                    if (FooterController.CloseButton.activeSelf)
                    {
                        FooterController.CloseButton.SetActive(false);
                    }

                }

                // フッター展開
                if (runtimeModel.IsFooterSubMenu)
                {
                    FooterController.OnOpenButtonClicked();
                }
            }
        }
    }

    /// <summary>
    /// フッター：フッターボタンを有効
    /// </summary>
    public static void ChangeFooterMenuEnable()
    {
        // Only the active state of the footer root changes. The model is not touched, so a later
        // SetFooterMenu can override this.
        getFooterController();
        if (FooterController != null)
        {
            // PrefabRoot非表示状態なら表示
            if (!FooterController.PrefabRoot.activeSelf)
            {
                FooterController.PrefabRoot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// フッター：フッターボタンを無効
    /// </summary>
    public static void ChangeMenuDisable()
    {
        getFooterController();
        if (FooterController != null)
        {
            // PrefabRoot表示状態なら非表示
            if (FooterController.PrefabRoot.activeSelf)
            {
                FooterController.PrefabRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// チュートリアル
    /// </summary>
    private static void setTutorial()
    {
        // All thirty-two per-button flags get one value. It is true only when TutorialManager
        // allows the footer and IsFirstPentagram is false, and false otherwise.
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        if (TutorialManager.CanShowFooter() && !TutorialManager.IsFirstPentagram())
        {
            runtimeModel.FooterOpenButton = true;
            runtimeModel.FooterCloseButton = true;
            runtimeModel.HomeButton = true;
            runtimeModel.QuestButton = true;
            runtimeModel.UnitButton = true;
            runtimeModel.SummonButton = true;
            runtimeModel.ShopButton = true;
            runtimeModel.OtherButton = true;
                    
            runtimeModel.QuestSubMenuStoryButton = true;
            runtimeModel.QuestSubMenuDailyButton = true;
            runtimeModel.QuestSubMenuCompetitionButton = true;
            runtimeModel.QuestSubMenuAreaButton = true;
                    
            runtimeModel.UnitSubMenuCompositionButton = true;
            runtimeModel.UnitSubMenuEnhancementButton = true;
            runtimeModel.UnitSubMenuUnionButton = true;
            runtimeModel.UnitSubMenuEvolutionButton = true;
            runtimeModel.UnitSubMenuSaleButton = true;
            runtimeModel.UnitSubMenuUnitListButton = true;
                    
            runtimeModel.OtherSubMenuUserInfoButton = true;
            runtimeModel.OtherSubMenuGuideButton = true;
            runtimeModel.OtherSubMenuItemButton = true;
            runtimeModel.OtherSubMenuDataTransferButton = true;
            runtimeModel.OtherSubMenuStoryButton = true;
            runtimeModel.OtherSubMenuHelpButton = true;
            runtimeModel.OtherSubMenuMissionButton = true;
            runtimeModel.OtherSubMenuSoundButton = true;
            runtimeModel.OtherSubMenuPictorialButton = true;
            runtimeModel.OtherSubMenuSerialButton = true;
            runtimeModel.OtherSubMenuInviteButton = true;
            runtimeModel.OtherSubMenuFriendButton = true;
            runtimeModel.OtherSubMenuAgreementButton = true;
            runtimeModel.OtherSubMenuCreditButton = true;
        }
        else
        {
            runtimeModel.FooterOpenButton = false;
            runtimeModel.FooterCloseButton = false;
            runtimeModel.HomeButton = false;
            runtimeModel.QuestButton = false;
            runtimeModel.UnitButton = false;
            runtimeModel.SummonButton = false;
            runtimeModel.ShopButton = false;
            runtimeModel.OtherButton = false;

            runtimeModel.QuestSubMenuStoryButton = false;
            runtimeModel.QuestSubMenuDailyButton = false;
            runtimeModel.QuestSubMenuCompetitionButton = false;
            runtimeModel.QuestSubMenuAreaButton = false;

            runtimeModel.UnitSubMenuCompositionButton = false;
            runtimeModel.UnitSubMenuEnhancementButton = false;
            runtimeModel.UnitSubMenuUnionButton = false;
            runtimeModel.UnitSubMenuEvolutionButton = false;
            runtimeModel.UnitSubMenuSaleButton = false;
            runtimeModel.UnitSubMenuUnitListButton = false;

            runtimeModel.OtherSubMenuUserInfoButton = false;
            runtimeModel.OtherSubMenuGuideButton = false;
            runtimeModel.OtherSubMenuItemButton = false;
            runtimeModel.OtherSubMenuDataTransferButton = false;
            runtimeModel.OtherSubMenuStoryButton = false;
            runtimeModel.OtherSubMenuHelpButton = false;
            runtimeModel.OtherSubMenuMissionButton = false;
            runtimeModel.OtherSubMenuSoundButton = false;
            runtimeModel.OtherSubMenuPictorialButton = false;
            runtimeModel.OtherSubMenuSerialButton = false;
            runtimeModel.OtherSubMenuInviteButton = false;
            runtimeModel.OtherSubMenuFriendButton = false;
            runtimeModel.OtherSubMenuAgreementButton = false;
            runtimeModel.OtherSubMenuCreditButton = false;
        }
    }


    /// <summary>
    /// フッター表示：召喚ボタン
    /// </summary>
    public static void ShowFooterMenuTutorialSummon()
    {
        // Sets the model only, so the footer changes once SetFooterMenu runs. The next page change
        // resets SummonButton through setTutorial.
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        runtimeModel.IsFooterMenu = true;
        runtimeModel.IsFooterOpenButton = true;
        runtimeModel.SummonButton = true;
    }

    /// <summary>
    /// チュートリアル用：フッターメニュー部隊編成
    /// </summary>
    public static void ShowFooterMenuTutorialPartySelect()
    {
        // Sets the model only, like the summon step. DefaultType is set, but CurrentType keeps its
        // value.
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        runtimeModel.IsFooterOpenButton = true;
        runtimeModel.IsFooterSubMenu = true;

        runtimeModel.UnitSubMenuCompositionButton = true;
        runtimeModel.DefaultType = FooterType.TypeUnit;
    }

    /// <summary>
    /// チュートリアル用：フッターメニューマップ
    /// </summary>
    public static void ShowFooterMenuTutorialMap()
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        runtimeModel.IsFooterOpenButton = true;
        runtimeModel.IsFooterSubMenu = true;

        runtimeModel.QuestSubMenuStoryButton = true;
        runtimeModel.DefaultType = FooterType.TypeQuest;

        // Unlike the two steps above, this step applies the footer at once.
        SetFooterMenu();
    }

    /// <summary>
    /// チュートリアル用：フッターメニュー　精霊（それ以外は無効）
    /// </summary>
    public static void ShowFooterMenuTutorialMaterial()
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        // Among the root buttons and the Other sub-menu, only the Item entry stays on. The Quest
        // and Unit sub-menu flags keep whatever value setTutorial last gave them.
        runtimeModel.IsFooterOpenButton = true;
        runtimeModel.IsFooterSubMenu = true;

        runtimeModel.FooterOpenButton = false;
        runtimeModel.FooterCloseButton = false;
        runtimeModel.HomeButton = false;
        runtimeModel.QuestButton = false;
        runtimeModel.UnitButton = false;
        runtimeModel.SummonButton = false;
        runtimeModel.ShopButton = false;
        runtimeModel.OtherButton = false;

        runtimeModel.OtherSubMenuUserInfoButton = false;
        runtimeModel.OtherSubMenuGuideButton = false;
        runtimeModel.OtherSubMenuItemButton = true;
        runtimeModel.OtherSubMenuDataTransferButton = false;
        runtimeModel.OtherSubMenuStoryButton = false;
        runtimeModel.OtherSubMenuHelpButton = false;
        runtimeModel.OtherSubMenuMissionButton = false;
        runtimeModel.OtherSubMenuSoundButton = false;
        runtimeModel.OtherSubMenuPictorialButton = false;
        runtimeModel.OtherSubMenuSerialButton = false;
        runtimeModel.OtherSubMenuInviteButton = false;
        runtimeModel.OtherSubMenuFriendButton = false;
        runtimeModel.OtherSubMenuAgreementButton = false;
        runtimeModel.OtherSubMenuCreditButton = false;

        runtimeModel.DefaultType = FooterType.TypeOther;

        // フッター設置
        SetFooterMenu();
    }


    /// <summary>
    /// フッター：フッターのレイヤー変更
    /// </summary>
    public static void SetFooterMenuLayer(int layer)
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();

        // Stored so that every later SetFooterMenu applies this layer again, then applied now.
        runtimeModel.FooterLayer = layer;

        // フッター設置
        ChangeFooterMenuLayer(layer);

    }

    /// <summary>
    /// フッター：mask変更
    /// </summary>
    public static void SetFooterCameraEventMask(int layer, bool setButtonAction = false)
    {
        getFooterController();
        if (FooterController != null)
        {
            // Only this one layer receives input: layer 8 gives a mask of 1 << 8 = 256.
            FooterController.NGUICamera.eventReceiverMask = 1 << layer;
        }

        if (setButtonAction)
        {
            // LAYER_NONE turns the open-button flag off and LAYER_FOOTERMENU turns it on. Any
            // other layer leaves the flag alone.
            if (layer == Config.LAYER_NONE)
            {
                SetClickActionFooterOpenButton(false);
            }
            else if (layer == Config.LAYER_FOOTERMENU)
            {
                SetClickActionFooterOpenButton(true);
            }
        }
    }

    /// <summary>
    /// フッター：レイヤー変更
    /// </summary>
    public static void ChangeFooterMenuLayer(int layer)
    {
        getFooterController();
        if (FooterController != null)
        {
            // The layer goes to the controller's grandparent and everything under it, not only to
            // the controller's own object.
            LayerManager.ChangeLayerRecursively(FooterController.transform.parent.transform.parent, layer);
        }
    }
    /// <summary>
    /// フッター：フッター表示制御
    /// </summary>
    public static void SetIsFooterDisable(bool status)
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();
        // Takes effect at the next SetFooterMenu, which returns early while this is true. A footer
        // already on screen is not changed.
        runtimeModel.IsFooterDisable = status;
    }

    /// <summary>
    /// FieldSummary更新
    /// </summary>
    public static void RefreshFieldSummary()
    {
        // OnReceiveFieldSummary handles the reply once the connection finishes.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<FieldSummaryListRes>("/home/get_field_summary_list/", OnReceiveFieldSummary);
        Singleton<APIManager>.Instance.StartConnection(api);
    }

    /// <summary>
    /// 更新データを受取り、FieldSummaryははFooterのエリアアイコン表示に使用
    /// </summary>
    /// <param name="res"></param>
    private static void OnReceiveFieldSummary(FieldSummaryListRes res)
    {
        // On success, the stored FieldSummaryModel[] is deleted before the new list is set, and
        // then the footer rebuilds its area icons from that list. On failure the previous list
        // stays and only a warning is logged.
        if (res.header.IsSuccess())
        {
            // データベース更新
            Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
            Singleton<DataBase>.Instance.SetModel(res.fieldSummaryList);

            getFooterController();
            // Footer更新
            FooterController.InitFieldIcon();
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// フッターボタン有効
    /// </summary>
    public static void SetClickActionFooterOpenButton(bool status = true)
    {
        FooterMenuRuntimeModel runtimeModel = FooterMenuRuntimeModel.Get();
        if (status)
        {
            runtimeModel.FooterOpenButton = true;
        }
        else
        {
            runtimeModel.FooterOpenButton = false;
        }

        getFooterController();
        if (FooterController != null)
        {
            FooterController.OpenButton.SetActive(false);
            FooterController.SetOpenButtonStatus(true);
        }
    }

    /// <summary>
    /// フッター：開くボタンのステータス設定
    /// </summary>
    public static void SetOpenButtonStatus(bool status)
    {
        getFooterController();
        FooterController.SetOpenButtonStatus(status);

    }

    /// <summary>
    /// フッター：EffectCameraへ時の処理
    /// </summary>
    public static void SetEffectCameraColliderStatus(bool status)
    {
        getFooterController();
        if (FooterController != null)
        {
            // true leaves the EffectCamera object active with its Camera and UISprite turned off.
            // false deactivates the object and turns both back on, so they are already enabled the
            // next time the object is activated.
            if (status)
            {
                FooterController.EffectCamera.gameObject.SetActive(true);

                FooterController.EffectCamera.GetComponent<UnityEngine.Camera>().enabled = false;

                FooterController.EffectCamera.GetComponent<UISprite>().enabled = false;
            }
            else
            {
                FooterController.EffectCamera.gameObject.SetActive(false);

                FooterController.EffectCamera.GetComponent<UnityEngine.Camera>().enabled = true;

                FooterController.EffectCamera.GetComponent<UISprite>().enabled = true;
            }
        }
    }
}
