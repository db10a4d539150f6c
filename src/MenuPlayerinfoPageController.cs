/*
 * Fills and drives the player info page, in one of two modes picked by the `otherPlayerInfo` flag
 * on the shared `MenuPlayerinfoModel`. In own mode it shows the user's stats, leader unit and
 * attribute levels, and lets the user edit name and comment through popups. In other mode it shows
 * another player's profile, and a back button returns to the page taken from history in Awake.
 * While an edit popup is open, the NGUI camera only takes events from the popup layer and the
 * footer menu is moved off its layer. Confirming posts to the server, and `onReceiveUserInfo`
 * writes the reply into both the `UserDataModel` and the cached page model before restoring the
 * layers.
 */
using UnityEngine;

public class MenuPlayerinfoPageController : UIControllerBase
{
    //unityGUI
    public GameObject ImageButton;
    public GameObject PentagramButton;

    public GameObject ChangeCommentButton;

    public GameObject OwnPlayerInfoPanel;
    public GameObject OtherPlayerInfoPanel;
    public GameObject InputPopup;
    public GameObject CommentInputPopup;
    public GameObject ReturnPopup;
    public GameObject ChangeButton;//nameの変更ボタン
    public GameObject ConfirmButton;//nameの完了ボタン
    public GameObject CancelButton;//nameのキャンセルボタン
    public GameObject CancelCommentButton; //コメントのキャンセルボタン
    public GameObject ConfirmCommentButton; //コメントの変更完了ボタン

    public GameObject ReturnButton;//離脱ボタン
    public GameObject PentagramInfoPart;
    public GameObject BattleInfoPart;

    public GameObject UnitBase;
    public GameObject UnitFrame;
    public UICamera NGUICamera;

    public UILabel UserNameInputHint;
    public UILabel UserNameInputLabel;
    public UIInput UserNameInput;

    public UILabel UserCommentInputHint;
    public UILabel UserCommentInputLabel;
    public UIInput UserCommentInput;

    public UILabel ComboLabel;
    public UILabel DamageLabel;
    public UILabel QuestLabel;
    public UILabel QuestTitleLabel;
    public UILabel CompetitionNumLabel;
    public UILabel CompetitionTitleLabel;
    public UILabel ApLabel;
    public UILabel CommentLabel;
    public UILabel ContinueDaysLabel;
    public UILabel CostLabel;
    public UILabel StaminaLabel;
    public UILabel InviteIdLabel;
    public UILabel UserLevelLabel;
    public UILabel UserNameLabel;
    
    public UILabel UnitAttackLabel;
     public UILabel UnitAttackTitleLabel;
    public UILabel UnitDefenseLabel;
    public UILabel UnitHPLabel;
    public UILabel UnitLevelLabel;
    public UILabel UnitNextExpLabel;
    public UILabel UnitNameLabel;
    public UITexture UnitFullTexture;

    public UILabel DarkLevelLabel;
    public UILabel FireLevelLabel;
    public UILabel LightLevelLabel;
    public UILabel WaterLevelLabel;
    public UILabel WindLevelLabel;
    public UISlider DarkSlider;
    public UISlider FireSlider;
    public UISlider LightSlider;
    public UISlider WaterSlider;
    public UISlider WindSlider;
    public UILabel DarkNoteLabel;
    public UILabel FireNoteLabel;
    public UILabel LightNoteLabel;
    public UILabel WaterNoteLabel;
    public UILabel WindNoteLabel;

    public UILabel ReturnPopupLabel;

    public UIDragPanelContents MyInfoPanel;

    /// <summary>
    /// Cached page model, read in Awake and again in each OnEnable; `onReceiveUserInfo` replaces
    /// its `userData` after a successful save.
    /// </summary>
    private MenuPlayerinfoModel PlayerinfoData;

    //other player info
    public GameObject BackButton;
    public UILabel OtherCommentLabel;
    public UILabel OtherContinueDaysLabel;
    public UILabel OtherInviteIdLabel;
    public UILabel OtherUserLevelLabel;
    public UILabel OtherUserLoginLable;
    public UILabel OtherUserNameLabel;
    public UILabel OtherUnitAttackLabel;
    public UILabel OtherUnitDefenseLabel;
    public UILabel OtherUnitHPLabel;
    public UILabel OtherUnitLevelLabel;
    public UILabel OtherUnitNameLabel;
    
    public UILabel OtherComboLabel;
    public UILabel OtherDamageLabel;
    public GameObject OtherUnitFrame;
    public UILabel OtherQuestLabel;
    public UILabel OtherQuestTitleLabel;
    public UILabel OtherCompetitionNumLabel;
    public UILabel OtherCompetitionTitleLabel;

    /// <summary>
    /// Page name the back button switches to; it is set only in Awake and only in other-player
    /// mode, so it stays null in own mode.
    /// </summary>
    private string otherUserReturnPage;


    /// <summary>
    /// Awake runs before the first OnEnable, so the history lookup below happens once per instance
    /// and not on each re-enable. Buttons are wired by handler-method name strings, and each is
    /// registered only when assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        if (ImageButton != null)
        {
            RegistUIButton(ImageButton, "OnImageButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (PentagramButton != null)
        {
            RegistUIButton(PentagramButton, "OnPentagramButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (ChangeButton != null)
        {
            RegistUIButton(ChangeButton, "OnChangeButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (ChangeCommentButton != null)
        {
            RegistUIButton(ChangeCommentButton, "OnChangeCommentButtonClicked", UIButtonMessage.Trigger.OnClick);
        }

        if (ConfirmButton != null)
        {
            RegistUIButton(ConfirmButton, "OnConfirmButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        if (ConfirmCommentButton != null)
        {
            RegistUIButton(ConfirmCommentButton, "OnCommentConfirmButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        if (CancelButton != null)
        {
            RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        // The comment cancel and return buttons reuse `OnCancelButtonClicked`, which closes all
        // three popups at once whichever one is open.
        if (CancelCommentButton != null)
        {
            RegistUIButton(CancelCommentButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }


        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        PlayerinfoData = DataBase.Instance.GetModel<MenuPlayerinfoModel>();

        // `PopHistory` consumes history entries. If the top entry is `image_page`, a second pop
        // makes Back skip over it. For example, history ending in "X", "image_page" gives a return
        // page of "X". That entry can come from `OnImageButtonClicked` on this page.
        if (PlayerinfoData.otherPlayerInfo)
        {
            otherUserReturnPage = PageRoot.PopHistory();
            if (otherUserReturnPage == "image_page")
            {
                otherUserReturnPage = PageRoot.PopHistory();
            }
        }
    }

    /// <summary>
    /// Runs every frame. It recolours the input hints and refills empty inputs, whether or not a
    /// popup is visible.
    /// </summary>
    void Update()
    {
        // The hint turns red when the name label holds 12 or more characters; 11 or fewer keeps
        // the plain hint.
        if (UserNameInputLabel != null && UserNameInputLabel.text.Length > 11)
        {
            UserNameInputHint.text = "[ff0000]名前を10文字以内で入力してください[-]";
        }
        else
        {
            UserNameInputHint.text = "名前を10文字以内で入力してください";
        }

        // The comment hint turns red at 27 or more characters.
        if (UserCommentInputLabel != null && UserCommentInputLabel.text.Length > 26)
        {
            UserCommentInputHint.text = "[ff0000]自己紹介を25文字以内で入力してください[-]";
        }
        else
        {
            UserCommentInputHint.text = "自己紹介を25文字以内で入力してください";
        }

        // An empty or whitespace-only name field is refilled with the stored name on the next
        // frame. Clearing the field therefore restores the saved value rather than leaving it
        // blank.
        if (UserNameInputLabel != null && string.IsNullOrEmpty(UserNameInputLabel.text.Trim()))
        {
            var userdata = DataBase.Instance.GetModel<UserDataModel>();
            UserNameInputLabel.text = userdata.name;
        }

        if (UserCommentInputLabel != null && string.IsNullOrEmpty(UserCommentInputLabel.text.Trim()))
        {
            var userdata = DataBase.Instance.GetModel<UserDataModel>();
            UserCommentInputLabel.text = userdata.comment;
        }
    }

    /// <summary>
    /// Runs on every activation, so the page is refilled from the current model each time it is
    /// shown. When the model is missing, it returns before touching any panel or calling
    /// `SetAtlasTexture`.
    /// </summary>
    private void OnEnable()
    {
        PlayerinfoData = DataBase.Instance.GetModel<MenuPlayerinfoModel>();

        if (PlayerinfoData == null)
        {
            return;
        }

        if (PlayerinfoData.otherPlayerInfo)
        {
            // other user info
            this.InitOtherUserInfo();
        }
        else
        {
            // self user info
            this.InitOwnUserInfo();
        }

        SetAtlasTexture();
    }

    // self user info
    private void InitOwnUserInfo()
    {
        //operating the panel
        OtherPlayerInfoPanel.SetActive(false);
        OwnPlayerInfoPanel.SetActive(true);
        ChangeButton.SetActive(true);

        CommentLabel.text = PlayerinfoData.userData.comment;
        ApLabel.text = string.Format("のこりAP [ffd11b]{0}[-]", PlayerinfoData.userData.ap);
        ContinueDaysLabel.text = "継続日数 [ffd11b]" + UIControllerUtility.DiffTimeToStringForDay(PlayerinfoData.userCreateDate) + "[-]日";
        CostLabel.text = "最大コスト [ffd11b]" + PlayerinfoData.userData.deckCost + "[-]";
        StaminaLabel.text = "体力 [ffd11b]" + PlayerinfoData.userData.stamina + "[-]/" + PlayerinfoData.userData.staminaMax;
        InviteIdLabel.text = "[ffd11b]" + "ID:" + PlayerinfoData.userData.inviteId + "[-]" ;
        UserLevelLabel.text = "Rank  [ffd11b]" + PlayerinfoData.userData.level + "[-]";
        UserNameLabel.text = PlayerinfoData.userData.name ;

        UnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
        // When the leader unit's `battleType` is 4, only the caption changes; the value shown is
        // still the attack stat.
        if (PlayerinfoData.leaderUnitData.unitMst.battleType == 4)
        {
            UnitAttackTitleLabel.text = "回復力";
            UnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
        }
        UnitDefenseLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.defense + "[-]";
        UnitHPLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.hp + "[-]";
        // Level cap is `defaultMaxLevel + addLevel * limitBreakLevel`; for example 50 + 5 * 2 =
        // 60, shown after the current level as "/60".
        UnitLevelLabel.text = "Lv [ffd11b]" + PlayerinfoData.leaderUnitData.unitLevel + "[-]/" + (PlayerinfoData.leaderUnitData.unitStatusMst.defaultMaxLevel + PlayerinfoData.leaderUnitData.unitStatusMst.addLevel * PlayerinfoData.leaderUnitData.limitBreakLevel).ToString();
        UnitNextExpLabel.text = "次のLvまで [ffd11b]" + PlayerinfoData.expNeededNext + "[-]";
        UnitNameLabel.text = PlayerinfoData.leaderUnitData.name;

        ComboLabel.text = "[ffd11b]" + PlayerinfoData.maxCombo + "[-]回";
        DamageLabel.text = "[ffd11b]" + PlayerinfoData.maxDamage + "[-]";


        // The quest labels are hidden in both modes.
        QuestLabel.gameObject.SetActive(false);

        QuestTitleLabel.gameObject.SetActive(false);

        // Full unit art is looked up by the unit's `img` name plus ".png` under "unit/full". On a
        // null result the texture already on `UnitFullTexture` is kept.
        var texture = TextureListModel.GetTextureModel("unit/full", PlayerinfoData.leaderUnitData.unitMst.img + ".png");
        
        if (texture != null)
        {
            UnitFullTexture.mainTexture = texture.Texture;
        }

        if (UnitBase != null && UnitFrame != null)
        {
            // Old unit children are destroyed before a fresh `UnitBase` copy is added, so repeated
            // OnEnable calls do not stack units. Unity's `Destroy` takes effect at the end of the
            // frame.
            foreach (Transform unit in UnitFrame.transform)
            {
                Destroy(unit.gameObject);
            }

            GameObject newobj = NGUITools.AddChild(UnitFrame, UnitBase);
            var ubc = newobj.GetComponent<UnitBaseController>();

            // The model is assigned before `Init` so that `Init` can read it.
            if (ubc != null)
            {
                ubc.UnitModel = PlayerinfoData.leaderUnitData;
                ubc.Init();
            }
            newobj.SetActive(true);
        }

        // While the pentagram is locked, its part is hidden and the battle info part is moved to y
        // = -360; its x and z are kept.
        if (!TutorialManager.CanOpenPentagram())
        {
            PentagramInfoPart.SetActive(false);

            BattleInfoPart.transform.localPosition = new Vector3(BattleInfoPart.transform.localPosition.x, -360, BattleInfoPart.transform.localPosition.z);
        }
        else
        {
            // Attributes 1 to 5 each select one label, slider and note trio. Any other value
            // leaves the trio null and the entry is skipped. A repeated attribute overwrites the
            // earlier entry's widgets.
            foreach (var pentagram in PlayerinfoData.userAttributeData)
            {
                UILabel levelText = null;
                UISlider levelSlider = null;
                UILabel levelNote = null;

                switch (pentagram.attribute)
                {
                    case 1:
                        levelText = FireLevelLabel;
                        levelSlider = FireSlider;
                        levelNote = FireNoteLabel;
                        break;
                    case 2:
                        levelText = WaterLevelLabel;
                        levelSlider = WaterSlider;
                        levelNote = WaterNoteLabel;
                        break;
                    case 3:
                        levelText = WindLevelLabel;
                        levelSlider = WindSlider;
                        levelNote = WindNoteLabel;
                        break;
                    case 4:
                        levelText = LightLevelLabel;
                        levelSlider = LightSlider;
                        levelNote = LightNoteLabel;
                        break;
                    case 5:
                        levelText = DarkLevelLabel;
                        levelSlider = DarkSlider;
                        levelNote = DarkNoteLabel;
                        break;
                }

                if (levelText != null && levelSlider != null && levelNote != null)
                {
                    levelText.text = pentagram.attributeLevel + string.Empty;
                    // Slider fill is level / 15; for example level 6 gives 0.4.
                    levelSlider.value = pentagram.attributeLevel / 15.0f;
                    // A non-positive `needAttack` shows the max-level note; otherwise it shows the
                    // remaining sortie count. `NewLine` splits each note over two lines.
                    if (pentagram.needAttack <= 0)
                    {
                        levelNote.text = string.Format("[9f0101]MAXレベル{0}制限[-]", System.Environment.NewLine);
                    }
                    else
                    {
                        levelNote.text = string.Format("あと[9f0101]{0}[-]回{1}出撃でLvUP", pentagram.needAttack, System.Environment.NewLine);
                    }
                }
            }
        }
    }

    // other user info
    private void InitOtherUserInfo()
    {
        OwnPlayerInfoPanel.SetActive(false);
        ChangeButton.SetActive(false);

        OtherPlayerInfoPanel.SetActive(true);
        BackButton.SetActive(true);

        OtherCommentLabel.text = PlayerinfoData.userData.comment;
        OtherContinueDaysLabel.text = string.Format("[ffd11b]継続日数[-] {0}",UIControllerUtility.DiffTimeToStringForDay(PlayerinfoData.userCreateDate));
        OtherInviteIdLabel.text = "[ffd11b]" + "ID:" + PlayerinfoData.userData.inviteId + "[-]" ;
        OtherUserLevelLabel.text = "Rank  [ffd11b]" + PlayerinfoData.userData.level + "[-]";
        string sMsg = UIControllerUtility.DiffTimeToString(PlayerinfoData.userData.updateDate) ;  //最終ログイン日
        OtherUserLoginLable.text = string.Format("[ffd11b]最終ログイン[-] {0}",sMsg) ;
        OtherUserNameLabel.text = PlayerinfoData.userData.name;

        OtherUnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
        OtherUnitDefenseLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.defense + "[-]";
        OtherUnitHPLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.hp + "[-]";
        OtherUnitLevelLabel.text = "Lv [ffd11b]" + PlayerinfoData.leaderUnitData.unitLevel + "[-]/" + (PlayerinfoData.leaderUnitData.unitStatusMst.defaultMaxLevel + PlayerinfoData.leaderUnitData.unitStatusMst.addLevel * PlayerinfoData.leaderUnitData.limitBreakLevel).ToString();
        OtherUnitNameLabel.text = PlayerinfoData.leaderUnitData.name;

        OtherComboLabel.text = "[ffd11b]" + PlayerinfoData.maxCombo + "[-]回";
        OtherDamageLabel.text = "[ffd11b]" + PlayerinfoData.maxDamage + "[-]";
        OtherQuestLabel.gameObject.SetActive(false);

        OtherQuestTitleLabel.gameObject.SetActive(false);

        // The art goes into the same `UnitFullTexture` widget that own mode uses.
        var texture = TextureListModel.GetTextureModel("unit/full", PlayerinfoData.leaderUnitData.unitMst.img + ".png");

        if (texture != null)
        {
            UnitFullTexture.mainTexture = texture.Texture;
        }

        if (UnitBase != null && UnitFrame != null)
        {
            foreach (Transform unit in OtherUnitFrame.transform)
            {
                Destroy(unit.gameObject);
            }

            // The unit copy is parented under `OtherUnitFrame`, while the null check above tests
            // `UnitFrame`.
            var newobj = NGUITools.AddChild(OtherUnitFrame, UnitBase);
            var ubc = newobj.GetComponent<UnitBaseController>();

            if (ubc != null)
            {
                ubc.UnitModel = PlayerinfoData.leaderUnitData;
                ubc.Init();
            }

            newobj.SetActive(true);
        }
    }

    //遷移ボタンを押した時
    public void OnImageButtonClicked()
    {
        ImagePageController.dataType = ImagePageController.DataType.Playerinfo;
        PageSwitchManager.Instance.SwitchPage("image_page",
                                              PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal,
                                              null, null);
    }

    public void OnPentagramButtonClicked()
    {
        // The static BGM selector is reset to 0 before a clean load that runs
        // `PentagramPagePretask`.
        PentagramPageController.pentagramBGMToPlay = 0;
        PageSwitchManager.Instance.SwitchPage("pentagram_page",
                                              PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                                              new PentagramPagePretask(), null);
    }

    /// <summary>
    /// Undoes the popup state: hides every popup, lets the camera receive events from the default
    /// layer only, and puts the footer menu back on its own layer.
    /// </summary>
    public void OnCancelButtonClicked()
    {
        InputPopup.SetActive(false);
        CommentInputPopup.SetActive(false);
        ReturnPopup.SetActive(false);

        NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Opens the name popup. The mask `1 &lt;&lt; LAYER_2DPOPUP` limits camera events to the popup
    /// layer, and moving the footer to the default layer takes it out of event handling too. The
    /// field starts with the stored name, and the input's placeholder is cleared.
    /// </summary>
    public void OnChangeButtonClicked()
    {
        InputPopup.SetActive(true);

        NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

        var userdata = DataBase.Instance.GetModel<UserDataModel>();
        UserNameInputLabel.text = userdata.name;
        UserNameInput.defaultText = string.Empty;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Same popup handling as the name edit, with the comment label set to allow several lines.
    /// </summary>
    public void OnChangeCommentButtonClicked()
    {
        CommentInputPopup.SetActive(true);

        NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;

        var userdata = DataBase.Instance.GetModel<UserDataModel>();
        UserCommentInputLabel.text = userdata.comment;
        UserCommentInputLabel.multiLine = true;
        UserCommentInput.defaultText = string.Empty;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// Sends the name label's text as is; the length limits appear only in the `Update` hint
    /// colours. The reply goes to `onReceiveUserInfo`.
    /// </summary>
    public void OnConfirmButtonClicked()
    {
        UserNameReq api = new UserNameReq(UserNameInputLabel.text);
        var networkTask = MsgPackDataAPI.CreatePostConnection<UserNameReq, UserDataRes>("/user/saveName", api, onReceiveUserInfo);

        BasicConnectionUtility.Instance.StartConnection(networkTask, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// The comment save uses its own endpoint but the same reply handler as the name save.
    /// </summary>
    public void OnCommentConfirmButtonClicked()
    {
        UserCommentReq api = new UserCommentReq(UserCommentInputLabel.text);
        var networkTask = MsgPackDataAPI.CreatePostConnection<UserCommentReq, UserDataRes>("/user/saveComment", api, onReceiveUserInfo);

        BasicConnectionUtility.Instance.StartConnection(networkTask, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// The reply carries a whole user record, so either save refreshes both name and comment in the
    /// `UserDataModel`, the cached page model and the two labels.
    /// </summary>
    private void onReceiveUserInfo(UserDataRes res)
    {
        if (res.header.IsSuccess())
        {
            var usermodel = DataBase.Instance.GetModel<UserDataModel>();
            if (usermodel != null)
            {
                usermodel.name = res.user.name;
                usermodel.comment = res.user.comment;
            }
            PlayerinfoData.userData = res.user;
            UserNameLabel.text = res.user.name;
            CommentLabel.text = res.user.comment;

            // Both input popups are closed because the handler does not know which save it is
            // answering.
            InputPopup.SetActive(false);
            CommentInputPopup.SetActive(false);
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
        else
        {
            // On failure the server message is shown in the return popup. The camera mask stays on
            // the popup layer, so that popup's return button, routed to `OnCancelButtonClicked`,
            // is what restores the layers.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            ReturnPopup.SetActive(true);
            InputPopup.SetActive(false);
            CommentInputPopup.SetActive(false);
            ReturnPopupLabel.text = res.header.errorMessage;
        }
    }

    /// <summary>
    /// Switches with a fade and a clean load to the page popped in Awake. In own mode that page
    /// name is still null.
    /// </summary>
    void OnBackButtonClicked()
    {
        PageSwitchManager.Instance.SwitchPage(otherUserReturnPage,
                                              PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean,
                                              null, null);
    }
}
