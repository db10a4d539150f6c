/*
 * Drives a mission history screen built with NGUI, with a normal tab and an event tab that are
 * switched by two left-hand buttons. Each time the object is enabled, Init loads the shared
 * MissionListModel, picks the starting tab, and rebuilds both row grids. Init also fills the
 * completion-reward panel from the first normal mission entry. Clicking a normal row opens an
 * in-page popup, and while it is open, input is limited to the popup layer until OK or return
 * restores it. Clicking an event row stores that row's model in DataBase and switches to the
 * detail page. Update scrolls a limit label from right to left without stopping.
 */
using UnityEngine;

public class MissionHistoryPageController : UIControllerBase
{
    #region data

    /// <summary>
    /// Reference x positions and screen width for the marquee. PresentBoxMaxText widens the start
    /// and end points by however much the screen is wider than 704.
    /// </summary>
    private const int LabelStartPositionRef = 480;
    private const int LabelEndPositionRef = -1550;
    private const int WidhtReference = 704;

    /// <summary>
    /// Camera whose eventReceiverMask is narrowed to the popup layer while the popup is open, then
    /// set back to the default layer.
    /// </summary>
    public UICamera NGUICamera;

    public UITexture BG;

    public GameObject ReturnButton;

    public GameObject Mahoujin;

    public GameObject ArrowBg;

    public GameObject Limit;

    public UILabel LimitLabel;

    /// <summary>
    /// Marquee speed, multiplied by Time.deltaTime, so the label moves this many units per second.
    /// </summary>
    public float speed;

    /// <summary>
    /// Both marquee bounds stay at their defaults (zero vector and 0) until PresentBoxMaxText
    /// assigns them.
    /// </summary>
    private Vector3 labelStartPosition;

    private int labelEndPosition;

    public UILabel DifficultyNumLabel;

    public UILabel SubTitleLabel;
    
    ///<summary>
    ///初期化したか
    /// </summary>
    private bool _init = false;
    
    /// <summary>
    /// Set in Init and read by every builder and tab handler afterwards, so those must not run
    /// before Init.
    /// </summary>
    private MissionListModel missionListModel = null;

    /// <summary>
    /// These serializable groups only bundle inspector references for each area of the page, so
    /// they can be wired as one foldout each.
    /// </summary>
    [System.Serializable]
    public class LeftButtonContents
    {
        public GameObject NormalButton;
        public GameObject EventButton;
        public UIGradientLabel NormalButtonLabel;
        public UIGradientLabel EventButtonLabel;
    }

    public LeftButtonContents LeftButton;

    [System.Serializable]
    public class MissionListNormalHistoryContents
    {
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }

    public MissionListNormalHistoryContents MissionListNormalHistory;

    [System.Serializable]
    public class MissionListEventHistoryContents
    {
        public GameObject Contents;
        public GameObject MissionBase;
        public GameObject ScrollBar;
        public GameObject Grid;
    }

    public MissionListEventHistoryContents MissionListEventHistory;

    [System.Serializable]
    public class CompleteRewardContents
    {
        public GameObject Contents;
        public UILabel ClearNum;
        public UILabel DifficultyNum;
        public GameObject itemIcon;
        public UILabel TitleLabel;
        public UILabel ItemNameLabel;
        public UILabel ItemNumLabel;
        public UILabel RewardGetLabel;

        [System.Serializable]
         public class  ConditionsContents
        {
            public GameObject Contents;
            public UILabel DifficultyNumLabel;
            public UILabel Label_Clear_Num ;
        }
        public ConditionsContents Conditions;
    }

    public CompleteRewardContents CompleteReward;

    [System.Serializable]
    public class PopupWindowContents
    {
        public GameObject Contents;
        public GameObject OkButton;
        public GameObject ReturnButton;
        public GameObject PresentBoxButton;
        public UILabel Title;
        public UILabel ExplainLabel;
    }

     public PopupWindowContents PopupWindow;

    #endregion

    #region method

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake ()
    {
        // 戻るボタン
        if (this.ReturnButton != null)
        {
            // Handlers are registered by method name as a string, so renaming any On...Clicked
            // method also requires changing the matching string here.
            RegistUIButton (this.ReturnButton,
                                    "OnReturnButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }

        // 通常のボタン
        if (LeftButton.NormalButton != null)
        {
            RegistUIButton (LeftButton.NormalButton,
                                    "OnNormalButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }

        //イベントのボタン
         if (LeftButton.EventButton != null)
         {
            RegistUIButton (LeftButton.EventButton,
                                    "OnEventButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }

        //ポッピュー画面のOKボタン
         if (PopupWindow.OkButton != null)
         {
            RegistUIButton (PopupWindow.OkButton,
                                    "OnOkButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }

        //ポピュー画面のリターンボタン
        if (PopupWindow.ReturnButton != null)
        {
            RegistUIButton (PopupWindow.ReturnButton,
                                    "OnPopupReturnButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }

        //ポピュー画面のプレゼントボックスボタン
        if (PopupWindow.PresentBoxButton != null)
        {
            RegistUIButton (PopupWindow.PresentBoxButton,
                                    "OnPopupPresentBoxButtonClicked",
                                    UIButtonMessage.Trigger.OnClick,
                                    0.5f);
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start ()
    {
    }

    /// <summary>
    /// OnEnable
    /// </summary>
     void OnEnable()
    {
        // OnDisable clears _init, so every re-enable runs Init again, and the page is rebuilt from
        // the current DataBase model each time it is shown.
        if(!_init)
        {
            Init();
        }
    }

    /// <summary>
    /// OnDisable
    /// </summary>
     void OnDisable()
    {
        _init = false;
    }
    void Update()
    {
        this.TextMarquee ();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        SetAtlasTexture();
        
        //BG
        var bg = TextureListModel.GetTextureModel("background", "bg_presentbox.png");
        if (bg != null)
        {
            this.BG.mainTexture = bg.Texture;
        }

        // The model is fetched fresh on every Init, replacing any list captured on an earlier
        // enable.
        missionListModel = DataBase.Instance.GetModel<MissionListModel>();

        //背景色と各ラベルの色を作成する。
        //イベントの場合

        if(missionListModel.eventMission.Length > 0)
        {
            // The event tab opens first whenever at least one event mission exists. The selected
            // tab's button and label are tinted gray and the other tab's are tinted white.
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;

            //NowらべるのNUmをセットする。
            DifficultyNumLabel.text =  string.Format ("{0}",missionListModel.eventMission[0].missionLevel);

            // A local y of 25 marks the event tab and 125 marks the normal tab, matching the two
            // click handlers.
            iTween.MoveTo(ArrowBg, iTween.Hash("y", 25, "islocal", true, "time", 0.5f));
            MissionListNormalHistory.Contents.SetActive(false);
            MissionListEventHistory.Contents.SetActive(true);
            CompleteReward.Contents.SetActive(false);
        }
        //通常の場合
        else{
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;

            //NowらべるのNUmをセットする。
            DifficultyNumLabel.text =  string.Format ("{0}",missionListModel.normalMission[0].missionLevel);

            MissionListNormalHistory.Contents.SetActive(true);
            MissionListEventHistory.Contents.SetActive(false);
            CompleteReward.Contents.SetActive(true);
        }

        // Both grids are built no matter which tab is visible, so switching tabs later only
        // toggles objects and does not rebuild. The event builder runs second, so if events exist
        // it hides Mahoujin even when the normal list was empty.
        MissionListNormalHistoryCreate();        

        MissionEventListHistoryCreate();

        _init = true;
    }

    /// <summary>
    /// 通常ミッションベースの作成
    /// </summary>
    public void MissionListNormalHistoryCreate()
    {
        // 継承元に生成されているものをDestroyする
        foreach (Transform tran in MissionListNormalHistory.Grid.transform)
            GameObject.Destroy (tran.gameObject);
            
        // GameObject.Destroy only takes effect at the end of the frame. Detaching first takes the
        // old rows out of the grid right away, so the reposition below lays out only the new rows.
        MissionListNormalHistory.Grid.transform.DetachChildren ();

        // Only the first normal entry's mission list is shown. An empty list shows Mahoujin
        // instead of rows.
        if(missionListModel.normalMission[0].missionDataList.Length > 0)
        {
            //GridにMissionBaseを作成する。
            MissionDataModel[] datas = missionListModel.normalMission[0].missionDataList;
            foreach (MissionDataModel data in datas) {

                GameObject obj = NGUITools.AddChild (
                    MissionListNormalHistory.Grid, 
                    MissionListNormalHistory.MissionBase);
                
                var controller = obj.GetComponent<MissionBaseController> ();
                // Every row gets the level of the first normal entry, not a level of its own.
                controller.CurrentLevel = missionListModel.normalMission[0].missionLevel;

                // The rows call back into this page. The subscriptions go away along with the row
                // objects when the grid is rebuilt.
                controller.onMissionBaseClicked += OnMissionDetailClicked;

                // 生成したMissionBaseの情報更新
                controller.Init (data);         
            }

            //並びをセットする
             if (MissionListNormalHistory.Grid != null && MissionListNormalHistory.Grid.GetComponent<UIGrid> () != null)
             {
                 // repositionNow asks UIGrid to rearrange its children on its next update, not
                 // immediately.
                 MissionListNormalHistory.Grid.GetComponent<UIGrid> ().repositionNow = true;
             }

             Mahoujin.SetActive(false);
        }
        else
        {
            Mahoujin.SetActive(true);
        }

        // The reward panel is filled or hidden from the normal entries even when Init has already
        // hidden the panel for the event tab.
        createCompleteRewradContents(missionListModel.normalMission);

        //MissionContentsDescriptionがMaxで３こ以上あればScrool表示
        if(missionListModel.normalMission[0].missionDataList.Length >= 4)
        {
            MissionListNormalHistory.ScrollBar.SetActive(true);
        }
        else
        {
            MissionListNormalHistory.ScrollBar.SetActive(false);
        }

            _init = true;
    }

    /// <summary>
    /// イベントミッションベースの作成
    /// </summary>
    public void MissionEventListHistoryCreate()
    {
        // 継承元に生成されているものをDestroyする
        foreach (Transform tran in MissionListEventHistory.Grid.transform)
            GameObject.Destroy (tran.gameObject);
            
        // The same deferred-destroy reason as the normal grid applies here. Unlike the normal
        // list, one row is added for each event mission entry, not for each mission in one entry.
        MissionListEventHistory.Grid.transform.DetachChildren ();

        //イベントのデータの集まる
        if(missionListModel.eventMission.Length > 0)
        {
            //GridにMissionBaseを作成する。
            MissionInfoModel[] datas = missionListModel.eventMission;

            foreach (MissionInfoModel data in datas) {

                GameObject obj = NGUITools.AddChild (
                    MissionListEventHistory.Grid, 
                    MissionListEventHistory.MissionBase);
                
                var controller = obj.GetComponent<MissionEventBaseController> ();

                controller.onEventBaseButtonClicked += onEventBaseButtonClicked;

                // 生成したMissionBaseの情報更新
                controller.Init (data);         
            }

            // Nothing in this builder shows Mahoujin. When there are no events, its state stays as
            // the normal builder left it.
            Mahoujin.SetActive(false);
        }

            //並びをセットする
             if (MissionListEventHistory.Grid != null && MissionListEventHistory.Grid.GetComponent<UIGrid> () != null)
             {
                 MissionListEventHistory.Grid.GetComponent<UIGrid> ().repositionNow = true;
             }

        //MissionContentsDescriptionがMaxで３こ以上あればScrool表示
        if(missionListModel.eventMission.Length > 0 && 
                missionListModel.eventMission[0].missionDataList.Length >= 4)
        {
            MissionListEventHistory.ScrollBar.SetActive(true);
        }
        else
        {
            MissionListEventHistory.ScrollBar.SetActive(false);
        }

            _init = true;
   }

    /// <summary>
    /// ミッション詳細ボタンが押されたとき
    /// </summary>
   /// <param name="sender">Sender.</param>
    public void onEventBaseButtonClicked(GameObject sender)
   {
         //モデルに値をセットして、イベントを呼び出す
        var controller = sender.GetComponent<MissionEventBaseController>();
         MissionInfoModel model = DataBase.Instance.GetModel<MissionInfoModel>();
          if(model == null)
         {
             model = ScriptableObject.CreateInstance<MissionInfoModel>();
         }

         // The object kept in DataBase is the clicked row's own Model, replacing whatever was
         // fetched or created just above.
         model = controller.Model;
                
         DataBase.Instance.SetModel<MissionInfoModel>(model);

        // The page switch uses a fade and no pretask, unlike the return button.
        PageSwitchManager.Instance.SwitchPage ("mission_history_detail_page",
                                                               PageSwitchManager.Effect.Fade,
                                                               PageSwitchManager.LoadType.Normal);
   }

    /// <summary>
    /// 戻るボタンが押されたとき
    /// </summary>
    void OnReturnButtonClicked ()
    {
        // Returning to the top page uses the Loading effect and runs a MissionTopPagePretask
        // during the switch.
        PageSwitchManager.Instance.SwitchPage ("mission_top_page",
                                                               PageSwitchManager.Effect.Loading,
                                                               PageSwitchManager.LoadType.Normal, new MissionTopPagePretask(), null);
    }

    /// <summary>
    /// Normalのボタンが押されたとき（背景色と各ラベルの色も変更する）
    /// </summary>
    void OnNormalButtonClicked()
    {
            // Mirrors Init's normal branch, but this handler also slides ArrowBg to y 125 and does
            // not rebuild any rows.
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            iTween.MoveTo(ArrowBg, iTween.Hash("y", 125,"islocal", true, "time", 0.5f));
            MissionListNormalHistory.Contents.SetActive(true);
            MissionListEventHistory.Contents.SetActive(false);
            // The panel is switched on first and the reward builder runs after it, because the
            // builder hides the panel again when there is no reward to show.
            CompleteReward.Contents.SetActive(true);

            createCompleteRewradContents(missionListModel.normalMission);

            // Mahoujin is recomputed here because the event tab may have hidden it.
            if(missionListModel.normalMission[0].missionDataList.Length > 0)
            {
                Mahoujin.SetActive(false);  
            }
            else
            {
                Mahoujin.SetActive(true);
            }

    }

    /// <summary>
    /// Eventのボタンが押されたとき（背景色と各ラベルの色も変更する）
    /// </summary>
    void OnEventButtonClicked()
    {
            // The event tab leaves the reward panel hidden, because rewards are only shown for
            // normal missions.
            LeftButton.EventButton.GetComponentInChildren<UISprite>().color = Color.gray;
            LeftButton.EventButtonLabel.GetComponent<UIGradientLabel>().color = Color.gray;
            LeftButton.NormalButton.GetComponentInChildren<UISprite>().color = Color.white;
            LeftButton.NormalButtonLabel.GetComponent<UIGradientLabel>().color = Color.white;
            iTween.MoveTo(ArrowBg, iTween.Hash("y", 25,"islocal", true, "time", 0.5f));
            MissionListNormalHistory.Contents.SetActive(false);
            MissionListEventHistory.Contents.SetActive(true);
            CompleteReward.Contents.SetActive(false);
            
            // Here Mahoujin depends on the number of event entries, which is also the number of
            // rows the event grid holds.
            if(missionListModel.eventMission.Length > 0)
            {
                Mahoujin.SetActive(false);  
            }
            else
            {
                Mahoujin.SetActive(true);
            }
    }

    /// <summary>
    /// ミッションBaseの詳細ボタン押されたとき。
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void OnMissionDetailClicked(GameObject sender)
    {
        //該当するミッションリストデータから値を取得する。
        var controller = sender.GetComponent<MissionBaseController>();
        // Only normal rows route here. Event rows go to onEventBaseButtonClicked and leave the
        // page.
        MissionDataModel data = controller.Model;
                
        //PopupWindowをActiveにして、中身をセットする。
        PopupWindow.Contents.SetActive(true);
        //ボタンはOKボタンだけ
        PopupWindow.OkButton.SetActive(true);
        // This path shows only the OK button. The return and present box buttons stay hidden.
        PopupWindow.PresentBoxButton.SetActive(false);
        PopupWindow.ReturnButton.SetActive(false);
 
        //Titleのセット
        PopupWindow.Title.text = string.Format("{0}",data.missionMst.missionName);

        //ExplainのTextをセットする。
        //変数にデータがあるか判断
        string ExplainString = data.missionMst.missionName;
        // The mission name is used as a fallback when the description is null or empty. Each of
        // the three br spellings becomes a newline, so "A<br/>B" displays as A and B on two lines.
        if(!string.IsNullOrEmpty(data.missionMst.description))
        {
            ExplainString = data.missionMst.description;
            
            ExplainString = ExplainString.Replace("<br>", System.Environment.NewLine)
                .Replace("<br/>", System.Environment.NewLine)
                .Replace("<br />", System.Environment.NewLine);
        }
        PopupWindow.ExplainLabel.text = ExplainString;

        //裏のボタンを反応しないようにしてヘッダの「戻る」「冒険」のボタンも反応しないようにする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask =
            1 << Config.LAYER_2DPOPUP;

        // Moving the footer to the default layer, which the narrowed camera mask no longer
        // includes, stops the footer buttons from reacting while the popup is open.
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// 達成報酬欄のセット
    /// @param Missionデータの集まるモデル
    /// </summary>
    private void createCompleteRewradContents(MissionInfoModel[] missionInfoDataList)
    {
            //MissionInfoModels型で受け取ってるので1こだけ表示させる。
            if( missionInfoDataList != null &&
                missionInfoDataList.Length > 0 &&
                missionInfoDataList[0].compRewardList.Length > 0)
            {
                // Only the first entry and its first completion reward are displayed. Any further
                // rewards are ignored.
                MissionInfoModel missionInfoData = missionInfoDataList[0];
                MissionRewardModel missionReward = missionInfoData.compRewardList[0];
                
                //ItemNameLabelに報酬品名
                CompleteReward.ItemNameLabel.text = missionReward.itemName;

                //ItemNumLabelの設定
                CompleteReward.ItemNumLabel.text = string.Format( CompleteReward.ItemNumLabel.text ,
                    missionReward.num.ToString());

                //条件画像は見せないように
                CompleteReward.Conditions.Contents.SetActive(false);
                // The reward-received label is shown and the conditions block is hidden whenever a
                // reward exists.
                CompleteReward.RewardGetLabel.gameObject.SetActive(true);

                //item_icon設置
                var itemIconController = CompleteReward.itemIcon.GetComponent<ItemIconController>(); 
                // The reward's type, id and image are copied into the icon controller before its
                // Init is called.
                itemIconController.CategoryId = missionReward.rewardType;
                itemIconController.ObjectId = missionReward.dataId;
                itemIconController.CardImg = missionReward.img;
                itemIconController.Init();
            }
            else
            {
                // With no entries or no rewards, the whole panel is hidden, overriding any
                // SetActive(true) done by the caller.
                CompleteReward.Contents.SetActive(false);
            }
    }
    
    /// <summary>
    /// PopupWindowのオッケーボタンが押されたとき
    /// </summary>
    void OnOkButtonClicked()
    {
            // Closing the popup restores the default-layer input mask and moves the footer back to
            // its own layer, undoing what OnMissionDetailClicked changed.
            PopupWindow.Contents.SetActive(false);
            //レイヤーを戻して、InputEventをできるようにする。
            NGUICamera.GetComponent<UICamera>().eventReceiverMask =
            1 << Config.LAYER_DEFAULT;
            
            //ヘッダを使えるようにする。
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// ポピュー画面のリターンボタンが押されたとき
    /// </summary>
    void OnPopupReturnButtonClicked()
    {
        // Does the same teardown as the OK handler, so either button leaves input in the same
        // state.
        PopupWindow.Contents.SetActive(false);
        //レイヤーを戻して、InputEventをできるようにする。
        NGUICamera.GetComponent<UICamera>().eventReceiverMask =
        1 << Config.LAYER_DEFAULT;

        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    #region TextMarquee

    private void PresentBoxMaxText()
    {
        this.Limit.SetActive(true);
        // With Screen.width 1024, the difference from 704 is 320, which gives a start x of 800 and
        // an end x of -1870. A wider screen pushes both points further off each side.
        this.labelStartPosition = new Vector3(LabelStartPositionRef+(Screen.width - WidhtReference), 0, 0);
        this.labelEndPosition = LabelEndPositionRef - (Screen.width - WidhtReference);
        LimitLabel.transform.localPosition = labelStartPosition;
    }


    private void TextMarquee()
    {
        // Translate moves the label along its own left axis, and the bound check below compares
        // against localPosition.
        LimitLabel.transform.Translate (Vector3.left*Time.deltaTime*speed);
        // Once the label passes the end point, it snaps back to the start and the scroll loops.
        // Before PresentBoxMaxText has run, both bounds are zero, so the label jumps back to the
        // origin as soon as its x reaches 0.
        if (LimitLabel.transform.localPosition.x <= labelEndPosition)
        {
            LimitLabel.transform.localPosition = labelStartPosition;
        }
    }
    #endregion


    #endregion
}
