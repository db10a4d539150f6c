/*
 * Shows the ranking step of the quest result. Awake picks one of three API name sets by battle
 * type, then loads the border list. Each tab or pager action sets the current grid, page and API
 * name, blocks NGUI input and starts a connection. The response callback stores the ranking model
 * and rebuilds the pager. CreateRankingBase then clears the grid and queues unit icon textures,
 * and once they load one row per entry is added and input is unblocked. GetRankingPath joins the
 * stored API name with quest query parameters, so _currentPagePath must be set before it is
 * called.
 */
using UnityEngine;

/// <summary>
/// リザルトのランキング表示ステップコントローラー
/// </summary>
public class QuestResultRankingController : QuestResultStepController
{
    public GameObject TabButtonAll;
    public GameObject TabButtonBorder;
    public GameObject TabButtonFriend;

    public GameObject ScrollPanel;

    public GameObject GridAll;
    public GameObject GridFriend;
    public GameObject GridBorder;

    public GameObject RankingBase;

    /// <summary>
    /// ページャの前にボタン
    /// </summary>
    public GameObject pagerPrevBtn;
    /// <summary>
    /// ページャの次へボタン
    /// </summary>
    public GameObject pagerNextBtn;

    /// <summary>
    /// ページャの数字部分のスクロールパネル
    /// </summary>
    public GameObject pagerScrollPanel;
    /// <summary>
    /// SetPager resizes this panel's clip width to fit the page number buttons, capped at 400.
    /// </summary>
    public UIPanel PagerScrollPanel;

    /// <summary>
    /// ページャの数字を表示するグリッド
    /// </summary>
    public GameObject pageNumBaseGrid;
    /// <summary>
    /// ページャの数字表示用ベース
    /// </summary>
    public GameObject pageNumBase;

    // 現在のページング情報
    private int _totalPage = 1;
    /// <summary>
    /// Pages are 1-based. SetPager recalculates _totalPage from each response, and it bounds the
    /// next button. _currentPage is updated before each request, so SetPager highlights the page
    /// just asked for.
    /// </summary>
    private int _currentPage = 1;
    /// <summary>
    /// Holds one of the three API names set in Awake, and GetRankingPath places it after
    /// /realtime_ranking/.
    /// </summary>
    private string _currentPagePath;
    /// <summary>
    /// The grid that the next response fills. It is the only ranking grid made active again.
    /// </summary>
    private GameObject _currentGrid;

    private UserDataModel ownUserData;

    /// <summary>
    /// Read lazily in Awake if not already set. GetRankingPath takes the battle type and quest ids
    /// from it.
    /// </summary>
    private BattleSelectedModel _battleData;

    private string _rankingTotalPath;
    private string _rankingFriendPath;
    private string _rankingBorderPath;

    /// <summary>
    /// ページャの有効ボタンに適用するスプライト名
    /// </summary>
    public string enablePagerBtnSpriteName = "btn_sub_on";

	/// <summary>
	/// True while a list is loading: it is set in Awake and cleared once rows are built. OnClick
	/// only advances after the current list has been shown, and only once.
	/// </summary>
	bool IsWork;

    public override void OnClick()
    {
        //quest_resultは常に呼ばれる
        if (IsWork == false)
        {
            // Set before GoNext so a second click cannot advance the step again.
            IsWork = true;
            GoNext();
        }
    }

    public override bool IsSkip()
    {
        // Returns true in every case.
        return true;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
		// Marked busy from the start. The border load started at the end of Awake clears this flag
		// when its rows are built.
		IsWork = true;
        ownUserData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

        if (_battleData == null)
        {
            _battleData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        }

        //ランキング−－タブボタン
        RegistUIButton(TabButtonAll, "OnTabAllButtonClicked");
        RegistUIButton(TabButtonFriend, "OnTabFriendButtonClicked");
        RegistUIButton(TabButtonBorder, "OnTabBorderButtonClicked");

        //ランキング−－ページャー
        RegistUIButton(pagerPrevBtn, "OnPagePrevBtnClicked");
        RegistUIButton(pagerNextBtn, "OnPageNextBtnClicked");
        // The page number template gets a handler too. OnPageNumBtnClicked receives the clicked
        // object and reads the page from its label.
        RegistUIButton(pageNumBase, "OnPageNumBtnClicked");

        // ランキングのタイプによってapiのパスを変更する
        BattleSelectedModel battleModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        // The names chosen here only take effect once a tab handler copies one into
        // _currentPagePath. For example, BattleType.DAY gives get_ranking_border_day_quest for the
        // border tab.
        switch (battleModel.battleType)
        {
            // デイリー
            case BattleType.DAY:
                _rankingTotalPath = "get_ranking_total_day_quest";
                _rankingFriendPath = "get_ranking_friend_day_quest";
                _rankingBorderPath = "get_ranking_border_day_quest";
                break;
            // スリル
            case BattleType.COMPETITION:
                _rankingTotalPath = "get_ranking_total_competition_quest";
                _rankingFriendPath = "get_ranking_friend_competition_quest";
                _rankingBorderPath = "get_ranking_border_competition_quest";
                break;
            // ストーリー
            default:
                _rankingTotalPath = "get_ranking_total";
                _rankingFriendPath = "get_ranking_friend";
                _rankingBorderPath = "get_ranking_border";
                break;
        }

        // The border list is shown first, and building its rows is what first clears IsWork.
        OnTabBorderButtonClicked();

    }

	/// <summary>
	/// 総合情報ボタンをタップ
	/// </summary>
	void OnTabAllButtonClicked()
	{
		// Input is limited to the none layer while loading. OnTextureSownloadFinished restores the
		// popup and default layers.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
        _currentGrid = GridAll;
        _currentPage = 1;
        _currentPagePath = _rankingTotalPath;
        // OnReceiveRealtimeRanking hides this label again.
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);

        // ランキング取得処理
        string apiPath = GetRankingPath();
        // CreateRankingBase reads the model that OnReceiveRealtimeRanking stores, so it depends on
        // that callback having run first.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(apiPath + "&page=1", OnReceiveRealtimeRanking);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);

        // The grid for the chosen tab is activated again in CreateRankingBase.
        GridFriend.SetActive(false);
        GridBorder.SetActive(false);

        //フォーカスを上に戻す
        SpringPanel.Begin(this.ScrollPanel, new Vector3(0, 0, 0), 100);

	}

	/// <summary>
	/// フレンド情報ボタンをタップ
	/// </summary>
	void OnTabFriendButtonClicked()
	{
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		_currentGrid = GridFriend;
        _currentPage = 1;
        _currentPagePath = _rankingFriendPath;
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);

        // ランキング取得処理
        string apiPath = GetRankingPath();
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(apiPath + "&page=1", OnReceiveRealtimeRanking);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);

        GridAll.SetActive(false);
        GridBorder.SetActive(false);

        //フォーカスを上に戻す
        SpringPanel.Begin(this.ScrollPanel, new Vector3(0, 0, 0), 100);
    }


	/// <summary>
	/// 順位情報ボタンをタップ
	/// </summary>
	void OnTabBorderButtonClicked()
	{
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		_currentGrid = GridBorder;
        _currentPage = 1;
        _currentPagePath = _rankingBorderPath;
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(true);

        // ランキング取得処理
        string apiPath = GetRankingPath();

        // Unlike the other two tabs, no page parameter is appended here.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(apiPath, OnReceiveRealtimeRanking);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);

        GridAll.SetActive(false);
        GridFriend.SetActive(false);

        //フォーカスを上に戻す
        SpringPanel.Begin(this.ScrollPanel, new Vector3(0, 0, 0), 100);
    }

    /// <summary>
    /// ランキング取得のコールバック
    /// </summary>
    /// <param name="res"></param>
    private void OnReceiveRealtimeRanking(RealtimeRankingRes res)
    {
        // The label is hidden whether or not the response succeeded. On failure the stored model
        // and the pager are left unchanged.
        ScrollPanel.transform.FindChild("LabelLoading").gameObject.SetActive(false);

        if (res.header.IsSuccess())
        {
            // 内部データの更新
            Singleton<DataBase>.Instance.SetModel<RealtimeRankingModel>(res.realtimeRanking);

            //フォーカスを上に戻す
            SpringPanel.Begin(this.ScrollPanel, new Vector3(0, 0, 0), 100);

            // ページャーのセットアップ
            SetPager(res.realtimeRanking.totalCount);
        }
    }

    /// <summary>
    /// ランキングベースのアイテム生成
    /// </summary>
    void CreateRankingBase()
    {
        // Removes rows from any earlier page or tab before the new list is built. Destroy removes
        // them at the end of the frame.
        if (_currentGrid.transform.childCount > 0)
        {
            foreach (Transform child in _currentGrid.transform)
            {
                Destroy(child.gameObject);
            }
        }
        _currentGrid.SetActive(true);

        RealtimeRankingModel realtimeRankingModel = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();
        // Every entry's unit icon is queued first. Rows are only created after BackgroundLoader
        // reports that all textures have loaded.
        foreach (RankingListModel rankingModel in realtimeRankingModel.rankingList)
        {
            // シリアルIDの表示は必要ないので設定しない
            BackgroundLoader.AddTexture("unit/icon", rankingModel.unitImg + ".png");
        }
        BackgroundLoader.StartLoad(OnTextureSownloadFinished);
    }

    private void OnTextureSownloadFinished()
    {
        RealtimeRankingModel realtimeRankingModel = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();
        foreach (RankingListModel rankingModel in realtimeRankingModel.rankingList)
        {
            // One row is created per ranking entry, and Init runs after rankerData is assigned.
            GameObject item = NGUITools.AddChild(_currentGrid, RankingBase);
            RankingUnitBaseController ct = item.GetComponent<RankingUnitBaseController>();

            ct.rankerData = rankingModel;
            ct.Init();

            // Compares each entry's uid with the local user model's uid to give that row its own
            // background.
            if (ownUserData.uid == ct.rankerData.uid)
            {
                //自分なら背景を変更
                UISprite bg = item.transform.FindChild("SpriteBg").GetComponent<UISprite>();
                bg.spriteName = "bg_myscore";
            }
        }
        // Asks the NGUI grid to lay out the newly added rows.
        _currentGrid.GetComponent<UIGrid>().repositionNow = true;

		// Loading has finished: OnClick may now advance, and input on the popup and default layers
		// is accepted again.
		IsWork = false;
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
    }

    /// <summary>
    /// ページャの表示内容を設定する
    /// </summary>
    /// <param name="totalCount">全件数</param>
    private void SetPager(int totalCount)
    {
        // ページャー数字部分の削除
        if (pageNumBaseGrid.transform.childCount > 0)
        {
            // The child named Button is kept. All other children are earlier page buttons and are
            // destroyed.
            foreach (Transform child in pageNumBaseGrid.transform)
            {
                if (child.name == "Button")
                {
                    // メンテを防ぐため、テンプレートみたいなものから生成しているが
                    // Dictionaryの初期化でエラーが出るのでこのオブジェクトだけは削除しない
                    continue;
                }

                Destroy(child.gameObject);
            }
        }

        // 必要なページャー数の算出(20件で1ページ)
        int divided = Mathf.CeilToInt(totalCount / 20f);
        divided = divided > 0 ? divided : 1;
        this._totalPage = divided;
        // ページャー数値の設定
        for (int i = 0; i < divided; i++)
        {
            GameObject btn = NGUITools.AddChild(pageNumBaseGrid, pageNumBase);

            UILabel label = btn.transform.FindChild("Label").GetComponent<UILabel>();
            label.text = (i + 1).ToString();

            // Only the button whose number equals _currentPage gets the enabled sprite.
            if (this._currentPage == (i + 1))
            {
                // 現在のページならば色を変える
                UISprite sprite = btn.transform.FindChild("Background").GetComponent<UISprite>();
                sprite.spriteName = enablePagerBtnSpriteName;
            }

            btn.SetActive(true);
        }

        // パネルの幅とグリッドの幅を更新
        UIGrid grid = pageNumBaseGrid.GetComponent<UIGrid>();
        float cellWidth = grid.cellWidth;
        // The width is pages times cell width, capped at 400. For example, 3 pages with a cell
        // width of 60 gives 180, while 10 pages gives 400.
        float width = (divided * cellWidth) >= 400 ? 400 : (divided * cellWidth);
        PagerScrollPanel.clipRange = new Vector4(
            PagerScrollPanel.clipRange.x,
            PagerScrollPanel.clipRange.y,
            width,
            PagerScrollPanel.clipRange.w);

        // Half the button collider width shifts the grid. For example, width 180 and collider
        // width 60 give x = -90 + 30 = -60. At the cap, x = -200 + 30 = -170.
        float ofset = pageNumBase.GetComponent<BoxCollider>().size.x;
        if (width < 400)
        {
            // 要素が少なく幅を指定しているときは、その幅に合わせてグリッドを中央に
            grid.transform.localPosition =
                new Vector3(
                    (width / 2) * -1 + ofset / 2,
                    pageNumBaseGrid.transform.localPosition.y,
                    pageNumBaseGrid.transform.localPosition.z);
        }
        else
        {
            // 400は半分の値。400pxを使い切る時はグリッドの余分な部分をenoughで補正し、
            // 中央に持ってくることで半分に0.5pxが必要だと発生するバグ（スワイプが固まる）を防ぐ
            grid.transform.localPosition =
                new Vector3(-200 + ofset / 2,
                    pageNumBaseGrid.transform.localPosition.y,
                    pageNumBaseGrid.transform.localPosition.z);
        }
        grid.repositionNow = true;
    }

    /// <summary>
    /// ページャの「前へ」ボタンをタッチしたとき
    /// </summary>
    private void OnPagePrevBtnClicked()
    {
        // The page never goes below 1, and nothing is requested on the first page.
        if (this._currentPage > 1)
        {
            int page = this._currentPage - 1;
            this._currentPage = page;

            string path = GetRankingPath() + "&page=" + page;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(path, OnReceiveRealtimeRanking);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);
        }
    }

    /// <summary>
    /// ページャの「次へ」ボタンをタッチしたとき
    /// </summary>
    private void OnPageNextBtnClicked()
    {
        // Bounded by the _totalPage computed from the last response.
        if (this._currentPage < _totalPage)
        {
            int page = this._currentPage + 1;
            this._currentPage = page;
            string path = GetRankingPath() + "&page=" + page;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(path, OnReceiveRealtimeRanking);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);
        }
    }

    /// <summary>
    /// ページャの数値「ボタンをタッチしたとき
    /// </summary>
    private void OnPageNumBtnClicked(GameObject sender)
    {
        string num = sender.transform.FindChild("Label").GetComponent<UILabel>().text;
        // The page number comes from the label text that SetPager wrote as i + 1. Tapping the
        // current page requests nothing.
        int selectedPage = int.Parse(num);

        if (this._currentPage != selectedPage)
        {
            int page = selectedPage;
            this._currentPage = page;

            string path = GetRankingPath() + "&page=" + page;
            resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;

            MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<RealtimeRankingRes>(path, OnReceiveRealtimeRanking);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, CreateRankingBase);
        }
    }


    /// <summary>
    /// ランキングのAPIパスを生成する
    /// </summary>
    /// <returns>部分のURL</returns>
    private string GetRankingPath()
    {
        // For story quests this builds, for example,
        // /realtime_ranking/get_ranking_total?quest_id=Q&quest_step_id=S. Day and competition
        // quests use their own parameter names, and competition sends no step id. Callers append
        // &page=N, which relies on the query already starting with ?.
        string path = string.Empty;
        switch (this._battleData.battleType)
        {
            // デイリー
            case BattleType.DAY:
                path = "/realtime_ranking/" + this._currentPagePath + "?day_quest_id=" + this._battleData.questId + "&day_quest_difficulty=" + this._battleData.questStepId;
                break;
            // スリル
            case BattleType.COMPETITION:
                path = "/realtime_ranking/" + this._currentPagePath + "?competition_quest_id=" + this._battleData.questId;
                break;
            // ストーリー
            default:
                path = "/realtime_ranking/" + this._currentPagePath + "?quest_id=" + this._battleData.questId + "&quest_step_id=" + this._battleData.questStepId;
                break;
        }
        return path;
    }
}
