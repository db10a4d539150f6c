/*
 * Drives the mission top page, which has two tabs, regular and event missions, each with its own
 * scrolling list and a complete-reward panel. Init reads the MissionListModel from DataBase, picks
 * the opening tab and builds both lists. The tab buttons only change which list is visible and
 * what the header shows. The receive handlers call the server, then open a popup that limits input
 * to the popup layer. OnOkButtonClicked closes that popup, reads the stored receive result to
 * decide whether to refetch /mission/top and rebuild a list, and then gives input back to the page
 * and the footer menu.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Each on-screen element is an inspector-assigned field, and almost every method reads them
/// without null checks. Only the button registration in Awake tolerates missing buttons.
/// </summary>
public class MissionTopPageController : UIControllerBase
{
    /// <summary>
    /// Base x at which the present-box-full label starts scrolling. PresentBoxMaxText widens it by
    /// however much the screen is wider than WidhtReference.
    /// </summary>
    private const int LabelStartPositionRef = 480; // 流れている文字の開始点を調整する際に基準とする座標
    /// <summary>
    /// Base x at which the scrolling label wraps back to its start. It is pushed further left by
    /// the same width difference, so wider screens get a longer travel.
    /// </summary>
    private const int LabelEndPositionRef = -1550; // 流れている文字の終点を調整する際に基準とする座標
    /// <summary>
    /// Screen width in pixels that both marquee reference positions assume. A screen of exactly
    /// this width uses 480 and -1550 as they are.
    /// </summary>
    private const int WidhtReference = 704; // 基準ウィンドウの横幅

    public UICamera NGUICamera;
    public UITexture BG;
    public GameObject AllReceiveButton;
    public UIGradientLabel AllReceiveButtonLabel;
    public GameObject ReceiveHistoryButton;
    public UIGradientLabel ReceiveHistoryButtonLabel;
    public GameObject Mahoujin;
    public GameObject ArrowBg;              // 矢印背景
    // 更新を通知
    public GameObject LevelUp;              // レベルアップアニメ
    public GameObject Limit;                //プレゼントBOX満杯メッセージ
    public UILabel LimitLabel;
    /// <summary>
    /// Units per second, because TextMarquee multiplies it by Time.deltaTime each frame.
    /// </summary>
    public float speed;                       //メッセージの移動速度

    #region メッセージ開始・終点
    /// <summary>
    /// Set only in PresentBoxMaxText. Until that runs it holds the zero vector, and TextMarquee
    /// still moves the label and snaps it back to here.
    /// </summary>
    private Vector3 labelStartPosition;       //メッセージの現在位置      
    /// <summary>
    /// Compared against the label's local x every frame. Before PresentBoxMaxText runs it is 0, so
    /// the label wraps once it crosses x = 0.
    /// </summary>
    private int labelEndPosition;           //メッセージ終了位置


    #endregion

    // ------ COMMON ------
    // ヘッダー
    public UILabel DifficultyNumLabel;
    public UIGradientLabel TitleLabel;
    public UILabel SubTitleLabel;


    /// <summary>
    /// Lets OnEnable skip rebuilding the page. OnDisable clears it, so every time the page is
    /// re-enabled it runs Init again.
    /// </summary>
    private bool _init = false;
    private NetUIErrorController netUIErrController;
    /// <summary>
    /// Decides which list the OK popup rebuilds after a refetch and which endpoint bulk receive
    /// calls. Init and the tab handlers set it.
    /// </summary>
    private bool isEventTabSelected = false; // サブヘッダType（false:なし true:あり）)
    /// <summary>
    /// Shared by both list builders and both tab handlers, so it holds whichever list was written
    /// last. It is also read for the empty-list check and the scrollbar count.
    /// </summary>
    private MissionDataModel[] MissionDataList;
    private MissionDataModel[] MissionNextDataList;
    /// <summary>
    /// Cached reference to the model in DataBase. The list builders fetch it again, and bulk
    /// receive changes its statuses in place before storing it back.
    /// </summary>
    private MissionListModel missionListModel;
    /// <summary>
    /// Result of the most recent successful receive call. OnOkButtonClicked reads its isLevelUp and
    /// isComplete flags to decide what happens after the popup closes.
    /// </summary>
    private MissionRewardReceiveModel MissionRewardReceive;


    // ANCHOR_START: ---Definition---
    // ----- LeftButtonContents ------
    [Serializable]
    public class LeftButtonContents
    {
        /// <summary>
        /// The two tab buttons. Through Init and both tab handlers, the selected tab is tinted gray
        /// and the other white.
        /// </summary>
        public GameObject NormalButton;
        public GameObject EventButton;
        public UIGradientLabel NormalButtonLabel;
        public UIGradientLabel EventButtonLabel;
    }

    // ---- MissionListNormalContents ------
    [Serializable]
    public class MissionListNormalContents
    {
        /// <summary>
        /// Contents is the panel that is toggled when tabs switch. MissionBase is the prefab cloned
        /// into Grid for each mission row, and the parent of Grid carries the SpringPanel that is
        /// used to reset scrolling.
        /// </summary>
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }

    // ---- MissionListventContents ------
    [Serializable]
    public class MissionListventContents
    {
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }

    // --- CompleteRewardContents ------
    [Serializable]
    public class CompleteRewardContents
    {
        /// <summary>
        /// Panel for a tab's complete reward. createCompleteRewradContents fills it from the first
        /// entry of the mission set and hides it when there is no complete reward.
        /// </summary>
        public GameObject Contents;

        public UILabel ClearNum;
        public UILabel DifficultyNum;
        public GameObject itemIcon;
        public UILabel TitleLabel;
        public UILabel ItemNameLabel;
        public UILabel ItemNumLabel;

        public UILabel RewardGetLabel;

        /// <summary>
        /// Nested group inside the complete-reward panel. Nothing in this class reads or writes it.
        /// </summary>
        [Serializable]
        public class ConditionsContents
        {
            public GameObject Contents;

            public UILabel DifficultyNumLabel;
            public UILabel Label_Clear_Num;
        }
        public ConditionsContents Conditions;
    }

    // --- PopupWindowContents ------
    [Serializable]
    public class PopupWindowContents
    {
        /// <summary>
        /// One popup is shared by mission details, receive results and receive errors. Each caller
        /// sets which of the three buttons are visible before writing Title and ExplainLabel.
        /// </summary>
        public GameObject Contents;
        public GameObject OkButton;
        public GameObject ReturnButton;
        public GameObject PresentBoxButton;

        public UILabel Title;
        public UILabel ExplainLabel;
    }
    // ANCHOR_END

    public LeftButtonContents LeftButton;
    public MissionListNormalContents MissionListNormal;
    public MissionListventContents MissionListEvent;
    public CompleteRewardContents CompleteReward;
    public PopupWindowContents PopupWindow;

    /// <summary>
    /// Handlers are named by string and must match the private methods below, so renaming a handler
    /// means changing its string too. Any button left unassigned in the inspector is skipped rather
    /// than throwing.
    /// </summary>
    private void Awake()
    {
        if (ReceiveHistoryButton != null)
        {
            RegistUIButton(
                ReceiveHistoryButton,
                "OnReceiveHistoryButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
        if (AllReceiveButton != null)
        {
            RegistUIButton(
                AllReceiveButton,
                "OnAllReceiveButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
        if (LeftButton.NormalButton != null)
        {
            RegistUIButton(
                LeftButton.NormalButton,
                "OnNormalButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
        if (LeftButton.EventButton != null)
        {
            RegistUIButton(
                LeftButton.EventButton,
                "OnEventButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }

        if (PopupWindow.OkButton != null)
        {
            RegistUIButton(
                PopupWindow.OkButton,
                "OnOkButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
        if (PopupWindow.ReturnButton != null)
        {
            RegistUIButton(
                PopupWindow.ReturnButton,
                "OnPopupReturnButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }

        if (PopupWindow.PresentBoxButton != null)
        {
            RegistUIButton(
                PopupWindow.PresentBoxButton,
                "OnPopupPresentBoxButtonClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Every enable after a disable rebuilds the page from the current DataBase model, because
    /// OnDisable cleared _init.
    /// </summary>
    void OnEnable()
    {
        if (!_init)
        {
            Init();
        }
    }

    /// <summary>
    /// Clearing the flag here makes the next OnEnable call Init, so returning to the page picks up
    /// fresh model data.
    /// </summary>
    void OnDisable()
    {
        _init = false;
    }

    /// <summary>
    /// Runs every frame even when the Limit message is hidden, so LimitLabel keeps moving with its
    /// default start and end positions.
    /// </summary>
    void Update()
    {
        TextMarquee(); // プレゼントBOX満杯メッセージ
    }

    /// <summary>
    /// Requires normalMission to have at least one entry, because both branches below index
    /// normalMission[0]. eventMission may be empty.
    /// </summary>
    public void Init()
    {
        SetAtlasTexture();

        TextureModel bgTextureModel = TextureListModel.GetTextureModel("background", "bg_presentbox.png");
        if (bgTextureModel != null)
        {
            BG.mainTexture = bgTextureModel.Texture;
        }

        // Reads the shared model. The tab choice below and the marquee both depend on it.
        missionListModel = DataBase.Instance.GetModel<MissionListModel>();
        
        // The marquee positions are set only here. If the box is not full, TextMarquee keeps using
        // the zero-valued defaults.
        if (missionListModel.isPresentBoxMaxLimit)
        {
            PresentBoxMaxText();
        }

        // 難易度 イベントリストの有り無しで一番最初に表示されるタブを制御
        if (missionListModel.eventMission.Length > 0 && missionListModel.eventMission[0].missionDataList.Length > 0)
        {
            // サブヘッダ イベントmissionデータがあるとき
            isEventTabSelected = true;
            // The event tab opens only when the first event set has at least one mission. An event
            // set that exists but has no missions falls through to the regular tab.
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            // 通常タブ選択中
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            // Each list builder overwrites this later, so after Init the header shows the level of
            // whichever list was built last.
            DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);

            // アローバー Y座標変更
            iTween.MoveTo(ArrowBg, iTween.Hash(
                "y", 25,
                "islocal", true,
                "time", 0.5f
            ));

            // The arrow moves to y 25 here. OnNormalButtonClicked moves it back to 125.
            MissionListNormal.Contents.SetActive(false);
            MissionListEvent.Contents.SetActive(true);
            SubTitleLabel.text = missionListModel.eventMission[0].dispDate;
            TitleLabel.text = string.Format("期間限定ミッション");
        }
        else
        {
            // サブヘッダ イベントmissionデータがないとき or イベントセクションが空のとき
            isEventTabSelected = false;
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            // 通常タブ選択中
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);

            MissionListNormal.Contents.SetActive(true);
            MissionListEvent.Contents.SetActive(false);
            TitleLabel.text = string.Format("定常ミッション");
        }

        // Both lists are always built, whichever tab is visible. The list of the visible tab is
        // built last, so its level and complete reward are what the header and reward panel show
        // after Init.
        if (isEventTabSelected)
        {
            MissionListNormalCreate();
            MissionEventListCreate();
        }
        else
        {
            MissionEventListCreate();
            MissionListNormalCreate();
        }
        setCallBackWhenNetUIErrorClosed();

        _init = true;
    }

    /// <summary>
    /// Rebuilds the regular-tab grid. It clears the old rows, fills the complete-reward panel, adds
    /// one row per current and next mission that has not been received, resets the scroll position,
    /// and toggles the scrollbar and Mahoujin.
    /// </summary>
    public void MissionListNormalCreate()
    {
        // Unity defers Destroy to the end of the frame, so the children would otherwise still be
        // counted when the grid repositions.
        foreach (Transform item in MissionListNormal.Grid.transform)
        {
            Destroy(item.gameObject);
        }
        // Detaching removes them from the grid at once, so the rows added below are the only
        // children UIGrid lays out.
        MissionListNormal.Grid.transform.DetachChildren();

        missionListModel = DataBase.Instance.GetModel<MissionListModel>();
        // This overwrites whatever header level the event tab wrote, which is why Init builds the
        // visible tab last.
        DifficultyNumLabel.text = missionListModel.normalMission[0].missionLevel.ToString();

        createCompleteRewradContents(missionListModel.normalMission);

        // Missionがあるかどうか
        if (missionListModel.normalMission[0].missionDataList.Length > 0)
        {
            MissionDataList = missionListModel.normalMission[0].missionDataList;
            foreach (MissionDataModel missionData in MissionDataList)
            {
                // 受け取り完了済み報酬は表示しない
                if (missionData.condition.status == 2)
                {
                    continue;
                }

                // Each row is a clone of MissionBase parented under Grid. Its controller must be
                // wired before Init(missionData) so that its events are subscribed.
                GameObject Item = NGUITools.AddChild(MissionListNormal.Grid, MissionListNormal.MissionBase);
                MissionBaseController Controller = Item.GetComponent<MissionBaseController>();
                // Only current missions get a receive handler. Rows for next missions below are
                // wired for detail clicks only.
                Controller.onGetButtonClicked += OnNormalItemGetClicked;
                Controller.onMissionBaseClicked += OnMissionDetailClicked;
                Controller.CurrentLevel = missionListModel.normalMission[0].missionLevel;
                Controller.Init(missionData);
            }

            // Next missions are read only when the current list is non-empty, because this whole
            // block sits inside that check.
            MissionNextDataList = missionListModel.normalMission[0].nextMissionDataList;
            foreach (MissionDataModel missionData in MissionNextDataList)
            {
                // 受け取り完了済み報酬は表示しない
                if (missionData.condition.status == 2)
                {
                    continue;
                }

                GameObject Item = NGUITools.AddChild(MissionListNormal.Grid, MissionListNormal.MissionBase);
                MissionBaseController Controller = Item.GetComponent<MissionBaseController>();
                Controller.CurrentLevel = missionListModel.normalMission[0].missionLevel;
                Controller.onMissionBaseClicked += OnMissionDetailClicked;
                Controller.Init(missionData);
            }

            if (MissionListNormal.Grid != null)
            {
                // repositionNow asks UIGrid to lay out the new rows. SpringPanel then eases the
                // scroll contents to x 40, y 0, keeping their z, so the list starts at its top.
                MissionListNormal.Grid.GetComponent<UIGrid>().repositionNow = true;
                GameObject scrollContents = MissionListNormal.Grid.transform.parent.gameObject;
                if (scrollContents != null)
                {
                    SpringPanel Spring = scrollContents.GetComponent<SpringPanel>();
                    Vector3 ContentsPos = Spring.target;
                    Vector3 MovePos = new Vector3(40f, 0f, ContentsPos.z);
                    SpringPanel.Begin(scrollContents, MovePos, Spring.strength);
                }
            }

            Mahoujin.SetActive(false);
            // スクロールバー制御
            // ミッションが４つ以上の場合スクロールバー
            if (MissionDataList.Length + MissionNextDataList.Length >= 4)
            {
                // The count sums both array lengths. For example, 3 current and 1 next give 4,
                // which shows the bar, while 2 and 1 give 3, which hides it.
                MissionListNormal.ScrollBar.SetActive(true);
            }
            else
            {
                MissionListNormal.ScrollBar.SetActive(false);
            }
        }
        else
        {
            // When there are no current missions, nothing is added to the grid, Mahoujin is shown
            // and the scrollbar is hidden.
            Mahoujin.SetActive(true);
            MissionListNormal.ScrollBar.SetActive(false);
        }
        _init = true;

    }

    /// <summary>
    /// Same flow as MissionListNormalCreate, but for eventMission[0]. Here rows receive through
    /// OnEventItemGetClicked, and the scroll reset runs whether or not there are missions.
    /// </summary>
    public void MissionEventListCreate()
    {
        foreach (Transform item in MissionListEvent.Grid.transform)
        {
            Destroy(item.gameObject);
        }
        MissionListEvent.Grid.transform.DetachChildren();

        missionListModel = DataBase.Instance.GetModel<MissionListModel>();
        // With no event set, the grid is left empty and the header level and reward panel keep the
        // values the regular list wrote.
        if (missionListModel.eventMission.Length == 0)
        {
            return;
        }
        DifficultyNumLabel.text = missionListModel.eventMission[0].missionLevel.ToString();
        createCompleteRewradContents(missionListModel.eventMission);
        // Missionがあるかどうか
        if (missionListModel.eventMission[0].missionDataList.Length > 0)
        {
            MissionDataList = missionListModel.eventMission[0].missionDataList;
            foreach (MissionDataModel missionData in MissionDataList)
            {
                // 受け取り完了済み報酬は表示しない
                if (missionData.condition.status == 2)
                {
                    continue;
                }

                GameObject Item = NGUITools.AddChild(MissionListEvent.Grid, MissionListEvent.MissionBase);
                MissionBaseController Controller = Item.GetComponent<MissionBaseController>();
                Controller.onGetButtonClicked += OnEventItemGetClicked;
                Controller.onMissionBaseClicked += OnMissionDetailClicked;
                Controller.CurrentLevel = missionListModel.eventMission[0].missionLevel;
                Controller.Init(missionData);
            }

            MissionNextDataList = missionListModel.eventMission[0].nextMissionDataList;
            foreach (MissionDataModel missionData in MissionNextDataList)
            {
                // 受け取り完了済み報酬は表示しない
                if (missionData.condition.status == 2)
                {
                    continue;
                }

                GameObject Item = NGUITools.AddChild(MissionListEvent.Grid, MissionListEvent.MissionBase);
                MissionBaseController Controller = Item.GetComponent<MissionBaseController>();
                Controller.CurrentLevel = missionListModel.eventMission[0].missionLevel;
                Controller.onMissionBaseClicked += OnMissionDetailClicked;
                Controller.Init(missionData);
            }
            // スクロールバー制御

            // ミッションが４つ以上の場合スクロールバー
            if (MissionDataList.Length + MissionNextDataList.Length >= 4)
            {
                MissionListEvent.ScrollBar.SetActive(true);
            }
            else
            {
                MissionListEvent.ScrollBar.SetActive(false);
            }
            Mahoujin.SetActive(false);
        }
        else
        {

            Mahoujin.SetActive(true);
            MissionListEvent.ScrollBar.SetActive(false);
        }

        // Unlike the regular list, this reset also runs when the event set has no missions.
        if (MissionListEvent.Grid != null)
        {
            // スクロールバーリセット
            MissionListEvent.Grid.GetComponent<UIGrid>().repositionNow = true;
            GameObject scrollContents = MissionListEvent.Grid.transform.parent.gameObject;
            if (scrollContents != null)
            {
                SpringPanel Spring = scrollContents.GetComponent<SpringPanel>();
                Vector3 ContentsPos = Spring.target;
                Vector3 MovePos = new Vector3(40f, 0f, ContentsPos.z);
                SpringPanel.Begin(scrollContents, MovePos, Spring.strength);
            }
        }

        _init = true;
    }

    /// <summary>
    /// Shows the complete reward of the first entry in the set. The panel stays visible only when
    /// that entry has at least one complete reward, and otherwise it is hidden.
    /// </summary>
    private void createCompleteRewradContents(MissionInfoModel[] missionInfoDataList)
    {
        // Null, empty and reward-less sets all take the else branch. Only compRewardList[0] is
        // shown, even when more are listed.
        if (missionInfoDataList != null && missionInfoDataList.Length > 0 && missionInfoDataList[0].compRewardList.Length > 0)
        {
            MissionInfoModel MissionInfoData = missionInfoDataList[0];
            MissionRewardModel MissionRewardData = MissionInfoData.compRewardList[0];

            CompleteReward.ItemNameLabel.text = MissionRewardData.itemName;
            CompleteReward.ItemNumLabel.text = string.Format("×{0}個", MissionRewardData.num.ToString());

            CompleteReward.DifficultyNum.text = string.Format("難易度[ffd11d]{0}[-]をあと", MissionInfoData.missionLevel.ToString());
            // Counts missions whose status is 0 to show how many are left, next to the text about
            // the level. For example, statuses 0, 1, 2, 0 give "2".
            int CompleteRewardNum = 0;
            foreach (MissionDataModel MissionData in MissionInfoData.missionDataList)
            {
                if (MissionData.condition.status == 0)
                {
                    CompleteRewardNum++;
                }
            }
            CompleteReward.ClearNum.text = CompleteRewardNum.ToString();

            // ItemIcon作成
            ItemIconController itemIconController = CompleteReward.itemIcon.GetComponent<ItemIconController>();
            // All three properties must be set before Init, because Init builds the icon from
            // them.
            itemIconController.CategoryId = MissionRewardData.rewardType;
            itemIconController.ObjectId = MissionRewardData.dataId;
            itemIconController.CardImg = MissionRewardData.img;
            itemIconController.Init();

            // The check avoids calling SetActive(true) on a panel that is already active. The else
            // branch hides it unconditionally.
            if (!CompleteReward.Contents.activeSelf)
            {
                CompleteReward.Contents.SetActive(true);
            }
        }
        else
        {
            CompleteReward.Contents.SetActive(false);
        }
    }

    // プレゼントBOX満杯メッセージ
    private void PresentBoxMaxText()
    {
        //プレゼントBOX満杯メッセージ開始
        Limit.SetActive(true);
        //メッセージの位置
        var size = new Vector3(
              LabelStartPositionRef + (Screen.width - WidhtReference),
              0f,
              0f
          );
        // For example, on a 1080-pixel-wide screen the difference is 376, so the label starts at x
        // 856 and TextMarquee wraps it at -1550 - 376 = -1926.
        LimitLabel.transform.localPosition = size;

        //メッセージの開始位置を格納
        labelStartPosition = size;

        // メッセージの終了位置を格納
        labelEndPosition = LabelEndPositionRef - (Screen.width - WidhtReference);
    }
    /// <summary>
    /// Moves the label left by speed × deltaTime each frame. Once its local x reaches
    /// labelEndPosition, it jumps back to labelStartPosition, so the text loops indefinitely.
    /// </summary>
    private void TextMarquee()
    {
        LimitLabel.transform.Translate(Vector3.left * Time.deltaTime * speed);

        // A less-or-equal test is used because a frame step can jump past the end value instead of
        // landing exactly on it.
        if (LimitLabel.transform.localPosition.x <= labelEndPosition)
        {

            LimitLabel.transform.localPosition = labelStartPosition;
        }
    }

    // ANCHOR_START: ---Event---
    /// <summary>
    /// 達成報酬受け取り履歴ボタン
    /// </summary>
    private void OnReceiveHistoryButtonClicked()
    {
        // The pretask object is passed to PageSwitchManager together with the loading effect and
        // normal load type for the history page.
        SwitchPagePretask pretask = new MissionHistoryPagePretask();
        PageSwitchManager.Instance.SwitchPage(
            "mission_history_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Normal,
            pretask
        );
    }

    /// <summary>
    /// Switching tabs does not rebuild the grid. It changes visibility, header text, the Mahoujin
    /// state and the reward panel from the cached missionListModel.
    /// </summary>
    private void OnNormalButtonClicked()
    {
        LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
        isEventTabSelected = false;

        // アローバー Y座標変更
        iTween.MoveTo(ArrowBg, iTween.Hash(
            "y", 125,
            "islocal", true,
            "time", 0.5f
        ));

        SubTitleLabel.text = string.Format("クリアして報酬をGETしよう！");
        MissionListNormal.Contents.SetActive(true);
        MissionListEvent.Contents.SetActive(false);
        // Reads normalMission[0] from the cached model, so the value reflects the last fetch or
        // in-place update rather than the server.
        DifficultyNumLabel.text = string.Format("{0}", missionListModel.normalMission[0].missionLevel);

        MissionDataList = missionListModel.normalMission[0].missionDataList;
        MissionNextDataList = missionListModel.normalMission[0].nextMissionDataList;

        TitleLabel.text = string.Format("定常ミッション");
        // Only the current list is checked. A tab with no current missions but some next missions
        // still shows Mahoujin.
        if (MissionDataList.Length > 0)
        {
            Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        // The reward panel is recomputed, because the event tab may have left it showing the
        // event's complete reward.
        createCompleteRewradContents(missionListModel.normalMission);
    }

    /// <summary>
    /// イベントボタンクリック
    /// </summary>
    private void OnEventButtonClicked()
    {
        // Mirror of OnNormalButtonClicked. Here the event tab is tinted gray and the arrow moves
        // to y 25.
        LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
        LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
        LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
        LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
        isEventTabSelected = true;

        // アローバー Y座標変更
        iTween.MoveTo(ArrowBg, iTween.Hash(
            "y", 25,
            "islocal", true,
            "time", 0.5f
        ));

        MissionListNormal.Contents.SetActive(false);
        MissionListEvent.Contents.SetActive(true);
        // Nulling the list first lets the check below show Mahoujin when there is no event set at
        // all.
        MissionDataList = null;

        TitleLabel.text = string.Format("期間限定ミッション");
        SubTitleLabel.text = string.Empty;
        // When there is no event set, these defaults stay: no subtitle and "-" for the level.
        DifficultyNumLabel.text = "-";

        // イベントmissionがあるとき
        if (missionListModel.eventMission.Length > 0)
        {
            SubTitleLabel.text = string.Format("開催期間:{0}まで", missionListModel.eventMission[0].endDate);
            DifficultyNumLabel.text = string.Format("{0}", missionListModel.eventMission[0].missionLevel);
            SubTitleLabel.text = missionListModel.eventMission[0].dispDate;
            MissionDataList = missionListModel.eventMission[0].missionDataList;
            MissionNextDataList = missionListModel.eventMission[0].nextMissionDataList;
        }

        // The null test covers an empty eventMission, where MissionDataList stays null.
        if (MissionDataList != null && MissionDataList.Length > 0)
        {
            Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        // createCompleteRewradContents hides the panel when the event array is empty.
        createCompleteRewradContents(missionListModel.eventMission);
    }

    /// <summary>
    /// 達成目標ミッション詳細クリック
    /// </summary>
    /// <param name="sender"></param>
    public void OnMissionDetailClicked(GameObject sender)
    {
        // Reads the mission model from the clicked row's controller, then opens the popup with
        // only the OK button, so closing it goes through OnOkButtonClicked.
        MissionBaseController Controller = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = Controller.Model;

        PopupWindow.Contents.SetActive(true);
        PopupWindow.OkButton.SetActive(true);
        PopupWindow.PresentBoxButton.SetActive(false);
        PopupWindow.ReturnButton.SetActive(false);

        PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);

        string str_a = MissionData.missionMst.missionName;
        if (!string.IsNullOrEmpty(MissionData.missionMst.description))
        {
            // A mission above the row's CurrentLevel shows a locked message with its first reward.
            // Otherwise the description is shown with its line-break tags converted.
            if (Controller.CurrentLevel < MissionData.missionMst.missionLevel)
            {
                PopupWindow.ExplainLabel.text = string.Format("[9f0101]難易度{0}を全てクリアすると解放されるよ！[-]このミッションでは\n{1}×{2}をプレゼント!!", Controller.CurrentLevel, MissionData.rewardList[0].itemName, MissionData.rewardList[0].num);
            }
            else
            {
                // Each of the three tag spellings is replaced separately, and none contains
                // another, so the order of the replacements does not matter. ExplainLabel is
                // written only when the description is not empty.
                str_a = MissionData.missionMst.description.ToString();
                str_a = str_a.Replace("<br>", System.Environment.NewLine);
                str_a = str_a.Replace("<br/>", System.Environment.NewLine);
                str_a = str_a.Replace("<br />", System.Environment.NewLine);
                PopupWindow.ExplainLabel.text = str_a;
            }
        }

        // Restricts the UI camera to the popup layer, so only the popup's buttons respond until a
        // close handler restores the default layer.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); // フッタメニュー非アクティブ
        return;
    }
    /// <summary>
    /// 達成目標報酬受け取りボタンクリック（通常）
    /// </summary>
    /// <param name="sender"></param>
    public void OnNormalItemGetClicked(GameObject sender)
    {
        // Input is switched to a mask built from a layer looked up by name while the request runs.
        // The callback below sets the popup layer.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        // フッタメニュー非アクティブ
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);

        MissionBaseController Controller = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = Controller.Model;

        // Only the mission id goes into the query. The server reply decides what was granted, and
        // the popup reads its first received reward.
        int missionId = MissionData.missionMst.missionId;

        MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/receive_reward?mission_id=" + missionId,
            res =>
            {
                // The error-return handler is registered again for every response, so closing a
                // network error popup restores page and footer input.
                setCallBackWhenNetUIErrorClosed();
                if (res.header.IsSuccess())
                {
                    // Kept so that OnOkButtonClicked can check the level-up and complete flags
                    // after the user dismisses this popup.
                    MissionRewardReceive = res.rewardReceiveData;

                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);
                    // Indexes missionRewardReceivedList[0], so a successful reply is expected to
                    // list at least one reward.
                    PopupWindow.ExplainLabel.text = string.Format("ミッションLv{0}のクリア報酬として\n{1}×{2}をプレゼント！", MissionData.missionMst.missionLevel, MissionRewardReceive.missionRewardReceivedList[0].itemName, MissionRewardReceive.missionRewardReceivedList[0].num);

                    // ミッションを削除（アイテム型報酬の場合）
                    Destroy(sender);
                    CompleteReward.ClearNum.text = int.Parse(CompleteReward.ClearNum.text).ToString();
                    // スクロールバーリセット
                    GameObject scrollContents = MissionListNormal.Grid.transform.parent.gameObject;
                    // The received row is destroyed and the scroll resets to the top. The grid
                    // itself is repositioned when OK is clicked.
                    if (scrollContents != null)
                    {
                        SpringPanel Spring = scrollContents.GetComponent<SpringPanel>();
                        Vector3 ContentsPos = Spring.target;
                        Vector3 MovePos = new Vector3(40f, 0f, ContentsPos.z);
                        SpringPanel.Begin(scrollContents, MovePos, Spring.strength);
                    }
                }
                else if (res.header.status == 101)
                {
                    // Status 101 offers a present-box button and a return button instead of OK.
                    // Any other failed status opens no popup, but the mask below is still set to
                    // the popup layer.
                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format("受け取りエラー");
                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }

                // Runs for every response, successful or not.
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); // フッタメニュー非アクティブ
            }
        );

        // The request is only queued here. All UI updates happen in the callback above.
        Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);

        return;
    }
    /// <summary>
    /// 達成目標報酬受け取りボタンクリック（イベント）
    /// </summary>
    /// <param name="sender"></param>
    public void OnEventItemGetClicked(GameObject sender)
    {
        // Same flow as OnNormalItemGetClicked, but the event endpoint also needs the mission's
        // eventId, and the scroll reset targets the event grid.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        // フッタメニュー非アクティブ
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);


        MissionBaseController Controller = sender.GetComponent<MissionBaseController>();
        MissionDataModel MissionData = Controller.Model;

        int eventId = MissionData.missionMst.eventId;
        int missionId = MissionData.missionMst.missionId;

        // The query carries both ids, for example event_id=5&mission_id=12 for event 5, mission
        // 12.
        MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/receive_event_reward?event_id=" + eventId + "&mission_id=" + missionId,
            res =>
            {
                setCallBackWhenNetUIErrorClosed();
                if (res.header.IsSuccess())
                {
                    // The popup, row removal and error handling match the regular handler, so a
                    // change to one usually applies to the other.
                    MissionRewardReceive = res.rewardReceiveData;

                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = string.Format("{0}", MissionData.missionMst.missionName);
                    PopupWindow.ExplainLabel.text = string.Format("ミッションLv{0}のクリア報酬として\n{1}×{2}をプレゼント！", MissionData.missionMst.missionLevel, MissionRewardReceive.missionRewardReceivedList[0].itemName, MissionRewardReceive.missionRewardReceivedList[0].num);

                    // ミッションを削除（アイテム型報酬の場合）
                    Destroy(sender);
                    CompleteReward.ClearNum.text = int.Parse(CompleteReward.ClearNum.text).ToString();
                    // スクロールバーリセット
                    GameObject scrollContents = MissionListEvent.Grid.transform.parent.gameObject;
                    if (scrollContents != null)
                    {
                        SpringPanel Spring = scrollContents.GetComponent<SpringPanel>();
                        Vector3 ContentsPos = Spring.target;
                        Vector3 MovePos = new Vector3(40f, 0f, ContentsPos.z);
                        SpringPanel.Begin(scrollContents, MovePos, Spring.strength);
                    }
                }
                else if (res.header.status == 101)
                {
                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format("受け取りエラー");
                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }

                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                // フッタメニュー非アクティブ
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            }
        );

        // As with the regular handler, nothing changes on screen until the callback runs.
        Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// 達成目標報酬一括受け取りボタンクリック
    /// </summary>
    public void OnAllReceiveButtonClicked()
    {
        // Decides the endpoint from the selected tab. The event endpoint gets only event_id and
        // the regular one no query, so the server receives every reward available in that set.
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Nothing");
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); // フッタメニュー非アクティブ

        string API_URI = string.Empty;
        if (isEventTabSelected)
        {
            // イベントタブ選択時
            if (missionListModel.eventMission.Length == 0)
            {
                // イベントmissionがないとき
                PopupWindow.Contents.SetActive(true);
                // With no event set, no request is sent. The popup shows a local error and input
                // goes to the popup layer straight away.
                PopupWindow.OkButton.SetActive(true);
                PopupWindow.PresentBoxButton.SetActive(false);
                PopupWindow.ReturnButton.SetActive(false);

                PopupWindow.Title.text = string.Format("受け取りエラー");
                PopupWindow.ExplainLabel.text = "受け取り可能な報酬はありません。";
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                return;
            }

            // Uses the first event set's id, matching the set that MissionEventListCreate shows.
            int eventId = missionListModel.eventMission[0].eventId;
            API_URI = "/mission/receive_event_reward?event_id=" + eventId;
        }
        else
        {
            // 通常タブ選択時
            API_URI = "/mission/receive_reward";
        }

        // Results handled in the callback: a plain success, a success where the set was completed,
        // the 101 error, and other failures, which only reset the mask.
        MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<MissionDataRes>(API_URI,
            res =>
            {
                setCallBackWhenNetUIErrorClosed();
                if (res.header.IsSuccess())
                {
                    MissionRewardReceive = res.rewardReceiveData;

                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(true);
                    PopupWindow.PresentBoxButton.SetActive(false);
                    PopupWindow.ReturnButton.SetActive(false);

                    PopupWindow.Title.text = "一括受け取り";

                    string explainText = string.Empty;
                    // A completion changes only the text here. The list is refetched and rebuilt
                    // later, when OK is clicked.
                    if (MissionRewardReceive.isComplete)
                    {
                        explainText = "各ミッション報酬と\nコンプリート報酬を\nプレゼントボックスに付与しました。";
                    }
                    else
                    {
                        explainText = string.Format("達成報酬を一括で\nプレゼントボックスに付与しました。", MissionRewardReceive.missionRewardReceivedList[0].itemName, MissionRewardReceive.missionRewardReceivedList[0].num);
                        // When a bulk receive neither completes the set nor levels up, no refetch
                        // follows. Instead, every status-1 mission of the visible tab is marked 2
                        // locally, the model is stored back, and that tab's list is rebuilt. For
                        // example, statuses 1, 0, 1 become 2, 0, 2, leaving one row.
                        if (MissionRewardReceive.isLumpGet && !MissionRewardReceive.isLevelUp)
                        {
                            MissionDataModel[] misiondataListTmp = null;
                            if (isEventTabSelected)
                            {
                                misiondataListTmp = missionListModel.eventMission[0].missionDataList;
                            }
                            else
                            {
                                misiondataListTmp = missionListModel.normalMission[0].missionDataList;
                            }

                            if (misiondataListTmp != null)
                            {
                                foreach (MissionDataModel misionData in misiondataListTmp)
                                {
                                    if (misionData.condition.status == 1)
                                    {
                                        misionData.condition.status = 2;
                                    }
                                }
                                if (isEventTabSelected)
                                {
                                    missionListModel.eventMission[0].missionDataList = misiondataListTmp;
                                    // Storing the model before rebuilding is required, because
                                    // MissionEventListCreate reads it again from DataBase.
                                    DataBase.Instance.SetModel<MissionListModel>(missionListModel);
                                    MissionEventListCreate();
                                }
                                else
                                {
                                    missionListModel.normalMission[0].missionDataList = misiondataListTmp;
                                    DataBase.Instance.SetModel<MissionListModel>(missionListModel);
                                    MissionListNormalCreate();
                                }
                            }
                        }
                    }
                    // Written after any rebuild above, because the text is assembled first and
                    // assigned here.
                    PopupWindow.ExplainLabel.text = explainText;
                }
                else if (res.header.status == 101)
                {
                    // Same 101 handling as the single-receive handlers: return or go to the
                    // present box.
                    PopupWindow.Contents.SetActive(true);
                    PopupWindow.OkButton.SetActive(false);
                    PopupWindow.PresentBoxButton.SetActive(true);
                    PopupWindow.ReturnButton.SetActive(true);

                    PopupWindow.Title.text = string.Format("受け取りエラー");
                    PopupWindow.ExplainLabel.text = res.header.errorMessage;
                }

                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT); // フッタメニュー非アクティブ
            }
        );
        Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);
    }

    /// <summary>
    /// Fetches the error controller once and caches it. Every call then replaces the on-return
    /// action, which puts input back on the default layer and reactivates the footer menu.
    /// </summary>
    private void setCallBackWhenNetUIErrorClosed()
    {
        if (netUIErrController == null)
        {
            netUIErrController = PageSwitchManager.Instance.ErrorUI.GetComponent<NetUIErrorController>();
        }
        netUIErrController.SetOnReturn(
            () =>
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU); // フッタメニューアクティブ
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            }
        );
    }

    /// <summary>
    /// 受け取り完了ポップアップのOKクリック
    /// </summary>
    private void OnOkButtonClicked()
    {
        // Rows removed after a receive leave gaps until the visible grid is repositioned here. The
        // hidden grid is left alone.
        PopupWindow.Contents.SetActive(false);

        // Griｄ再配置
        if (MissionListNormal.Grid != null && MissionListNormal.Contents.activeSelf)
        {
            MissionListNormal.Grid.GetComponent<UIGrid>().repositionNow = true;
        }
        if (MissionListEvent.Grid != null && MissionListEvent.Contents.activeSelf)
        {
            MissionListEvent.Grid.GetComponent<UIGrid>().repositionNow = true;
        }


        // レベルアップを通知
        if (MissionRewardReceive != null && MissionRewardReceive.isLevelUp)
        {
            // フッタメニュー非アクティブ
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
            // In the level-up branch, footer input stays off until the animation ends. Meanwhile
            // /mission/top is refetched and the visible tab rebuilt from the fresh model.
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            LevelUp.SetActive(true);
            MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/top",
                res =>
                {
                    DataBase.Instance.SetModel<MissionListModel>(res.topData);
                    if (isEventTabSelected)
                    {
                        MissionEventListCreate();
                    }
                    else
                    {
                        MissionListNormalCreate();
                    }
                }
            );
            Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);

            // The coroutine restores footer and page input once the level-up animation stops
            // playing, independent of when the refetch returns.
            StartCoroutine(LevelUpPlayCheack(
                LevelUp.transform.FindChild("LVup").animation,
                () =>
                {
                    LevelUp.SetActive(false);
                    // フッタメニューアクティブ
                    FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                    FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                }
            ));
            // 表示フラグをリセット
            MissionRewardReceive.isComplete = false;
            // The flags are cleared right away, so a later OK on another popup does not replay the
            // level-up or refetch again.
            MissionRewardReceive.isLevelUp = false;
        }
        else if (MissionRewardReceive != null && !MissionRewardReceive.isLevelUp && MissionRewardReceive.isComplete)
        {
            // 一括受け取りでコンプリート報酬取得
            MsgPackDataAPI API = MsgPackDataAPI.CreateConnection<MissionDataRes>("/mission/top",
                res =>
                {
                    DataBase.Instance.SetModel<MissionListModel>(res.topData);
                    if (isEventTabSelected)
                    {
                        MissionEventListCreate();
                    }
                    else
                    {
                        MissionListNormalCreate();
                    }
                    // フッタメニューアクティブ
                    FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                    FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
                    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                }
            );
            // In the complete branch, input is restored only inside the callback, after the
            // refreshed list has been rebuilt.
            Singleton<BasicConnectionUtility>.Instance.StartConnection(API, null, PageSwitchManager.Effect.None);

            // 表示フラグをリセット
            MissionRewardReceive.isLevelUp = false;
        }
        else
        {
            // フッタメニューアクティブ
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            // Plain results and detail popups need no refresh, so input returns to the page and
            // footer at once.
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    private void OnPopupReturnButtonClicked()
    {
        // Closes the error popup without rebuilding anything and gives input back to the page and
        // footer.
        PopupWindow.Contents.SetActive(false);

        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        // フッタメニューアクティブ
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
    }
    /// <summary>
    /// プレゼントBOXボタン
    /// </summary>
    private void OnPopupPresentBoxButtonClicked()
    {
        // Uses the Clean load type, unlike the Normal type used for the history page.
        SwitchPagePretask pretask = new PresentBoxPagePretask();
        PageSwitchManager.Instance.SwitchPage(
            "present_box_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            pretask
        );
    }

    /// <summary>
    /// レベルアップ通知終了チェック
    /// </summary>
    /// <param name="anim"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IEnumerator LevelUpPlayCheack(Animation anim, Action action)
    {
        // Checks once per frame. If the animation is not playing when the coroutine starts, the
        // action runs during the StartCoroutine call itself.
        while (anim.isPlaying)
        {
            yield return null;
        }
        // Runs exactly once after playback ends, unless the object is disabled first, which stops
        // the coroutine.
        action.Invoke();
    }
    // ANCHOR_END
}
