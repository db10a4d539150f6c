/*
 * Sets up and runs one battle page. onOpen builds a BattleContext that the camera, the UI and the
 * battle components added here all share. It first sends event battles back to an event page when
 * a stored error model has a header. Otherwise it either hands control to a tutorial or builds
 * start data from the server battle model and starts loading. Win and loss reach this class as
 * context events, and each handler switches to a result page. onResume then finishes a continue
 * that a loss handler flagged.
 */
using UnityEngine;

public class BattleMainPage : PageRoot {

    public BattleCamera mainCamera;
    public GameObject surfaceEffectArea;
    public BattleUI ui;

    public BattlePageSetting setting;

    public bool useServerValues;
    [HideInInspector]
    public bool clientMode;
    [HideInInspector]
    public BattleContext battleContext;

    protected override void onOpen(params object[] parameters)
    {
        {
            // Empties iTween's static list of tweens, so tweens still registered before this page
            // opened do not carry into the battle.
            iTween.tweens.Clear();
        }
        battleContext = new BattleContext();
        battleContext.rootObject = gameObject;
        battleContext.mainCamera = mainCamera;
        battleContext.ui = ui;
        battleContext.surfaceEffectCamera = surfaceEffectArea;
        // Statics are initialised before the setting is handed to the context, so components added
        // later see them ready.
        setting.InitStatics();
        battleContext.setting = setting;

        // １ダンジョン終了時にイベントクエストに戻さないといけないので、それの分岐
        var selected = BattleSelectedModel.Get();
        // For an event quest with a stored error header, the page switches to the event quest top
        // page and returns. Recording, components and loading are then never started, and the
        // context stays only partly filled.
        if (selected != null && selected.battleType == BattleType.EventQuest)
        {
            var errModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
            if (errModel != null && errModel.header != null)
            {
                Singleton<PageSwitchManager>.Instance
                     .SwitchScene("main_scene", "events/event_quest_top_page", PageSwitchManager.Effect.Fade, new EventQuestTopPagePretask());
                return;
            }
        }

        if (selected != null)
        {
            // Co-op event and versus ranking battles do the same error check, but they return to
            // the event quest detail page instead of the top page.
            if (selected.battleType == BattleType.EventCoop || selected.battleType == BattleType.VersusRankingRound)
            {
                var errModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
                if (errModel != null && errModel.header != null)
                {
                    Singleton<PageSwitchManager>.Instance
                         .SwitchScene("main_scene", "events/event_quest_detail_page", PageSwitchManager.Effect.Fade, new EventQuestDetailPagePretask());
                    return;
                }
            }
        }

        CaptureManager cap = Singleton<CaptureManager>.Instance;
        cap.StartScreenshot();          // 自動スクリーンショット開始

        EveryplayManager ep = Singleton<EveryplayManager>.Instance;
        ep.StartRecording();            // 自動録画開始

        // バトルを開始する前のリザルトを保存
        gameObject.AddComponent<BattleResultRegister>().Init(battleContext);

        // コンボ数カウンター開始
        gameObject.AddComponent<BattleComboCounter>().Init(battleContext);

        // とくぎ（アマゾネスなど）の鎧破壊カウンタ開始
        gameObject.AddComponent<BattleArmorBreakEffect>().Init(battleContext);

        // エラーログ吐きまくるだけの機能
        gameObject.AddComponent<BattleLogger>().Init(battleContext);

        // 経過ターン数のインクリメント開始
        gameObject.AddComponent<BattleTimeCounter>().Init(battleContext);

        // ターゲット機能チェック
        if (battleContext.setting.targetUnit.enable)
        {
            // The handler is stored on the context only when target selection is enabled in the
            // setting. Otherwise targetHander keeps whatever value a new BattleContext gives it.
            var th = gameObject.AddComponent<TargetUnitHandler>();
            th.Init(battleContext);
            battleContext.targetHander = th;
        }

        // チュートリアル初期化ここから
        if (IsUseTutorialInitial())
        {
            // The tutorial path subscribes only the loss handler. It sets no start data and no win
            // handler, and it does not initialise the loader, camera or UI here.
            battleContext.OnLoseBattle += OnLoseBattle;
            return;  // 初期化中断
        }

        // チュートリアルじゃない通常フロー初期化
        var startData = (BattleStartData)null;
        var model     = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
        // Without the online battle model, the method logs and stops after the components above
        // are added. No win or loss handler is subscribed in that case.
        if (model == null)
        {
            Debug.LogError("オンラインデータが不正です");
            return;
        }

        startData = new BattleStartData();
        startData.SetFromOnlineData(model, true);
        battleContext.SetBattleAchieveList(model);
        useServerValues = true;

        battleContext.useServerValues = useServerValues;
        battleContext.OnWinBattle     += OnWinBattle;
        battleContext.startData        = startData;
        // ApplyServerSetting runs after startData is set on the context. runtimeSetting is created
        // before ResetRuntimeSetting, which needs it to hold the values it resets from the server.
        battleContext.ApplyServerSetting(); // サーバから返ってきた設定を反映する
        battleContext.isBossBattle     = startData.battleType == BattleType.DungeonBoss;
        battleContext.runtimeSetting   = new BattlePageRuntimeSetting();
        battleContext.ResetRuntimeSetting(); // ランタイムでイベントなどから再変更される可能性のあるパラメータを、サーバからリセット

        if (startData != null)
        {
            // Co-op event and versus ranking battles lose through the competition handler and also
            // get the fever component. Other battle types use the ordinary loss handler.
            if (startData.battleType == BattleType.EventCoop || startData.battleType == BattleType.VersusRankingRound)
            {
                battleContext.OnLoseBattle += OnLoseBattleOfCompetition;
                gameObject.AddComponent<BattleFeverComponent>().Init(battleContext);
            }
            else
            {
                battleContext.OnLoseBattle += OnLoseBattle;
            }
        }
        else
        {
            battleContext.OnLoseBattle += OnLoseBattle;
        }

        // BattleObjectLoader初期化処理（モンスターなどのInstantiate開始）
        gameObject.GetComponent<BattleObjectLoader>().LoadInitial(startData, battleContext);

        // サーフェスカメラ初期化
        mainCamera.Init(battleContext);

        // ユーザーインターフェース初期化
        ui.Init(battleContext);
    }

    /// <summary>
    /// Adds the tutorial component for the current tutorial battle and initialises it. It returns
    /// true only for the first and second battles; third and fourth battles also get a tutorial
    /// component but return false, so onOpen continues with the normal server flow.
    /// </summary>
    private bool IsUseTutorialInitial()
    {
        if (!TutorialManager.inTutorial)
        {
            return false;
        }

        BattleTutorial tut = null;
        var useTutorial = false;
        if (TutorialManager.IsFirstBattle())
        {
            tut = gameObject.AddComponent<BattleBasicTutorial>();
            useTutorial = true;
        }
        else if (TutorialManager.IsSecondBattle())
        {
            tut = gameObject.AddComponent<BattleSlimeTutorial>();
            useTutorial = true;
        }
        else if (TutorialManager.IsThirdBattle())
        {
            tut = gameObject.AddComponent<BattleGoblinTutorial>();
        }
        else if (TutorialManager.IsFourthBattle())
        {
            tut = gameObject.AddComponent<BattleBossTutorial>();
        }

        if (tut != null)
        {
            tut.Init(battleContext);
        }

        return useTutorial;
    }

    /// <summary>
    /// Runs when this page becomes active again. A loss handler sets isSelectingContinue before
    /// opening the continue page, so that flag decides here whether to resume the battle.
    /// </summary>
    protected override void onResume(params object[] parameters)
    {
        // 継続パターンも後処理
        if (battleContext.isSelectingContinue)
        {
            // The flag is cleared first, so a later resume without a new loss takes the tutorial
            // branch instead.
            battleContext.isSelectingContinue = false;

            BattleContinueModel continueModel;

            if (clientMode)
            {
                // In client mode the continue model is created in memory with fixed recovery
                // values rather than read from DataBase.
                continueModel = ScriptableObject.CreateInstance<BattleContinueModel>();
                continueModel.recoveryType = 1;
                continueModel.recoveryVolume = 100;
                continueModel.recoveryResult = 1;
            }
            else
            {
                continueModel = Singleton<DataBase>.Instance.GetModel<BattleContinueModel>();
            }

            // All running tweens are stopped before the loader continues the battle with the
            // chosen model.
            iTween.Stop();
            gameObject.GetComponent<BattleObjectLoader>().Continue(continueModel);

            // コンティニュー復活時のモンスターの補充可否情報
            var selected = BattleSelectedModel.Get();
            // After a continue in co-op event or versus ranking battles, enemies are allowed to
            // appear again.
            if (selected.battleType == BattleType.EventCoop
             || selected.battleType == BattleType.VersusRankingRound)
            {
                battleContext.spBattleMgr.allowEnemyAppear = true;
            }
        }
        else
        {
            // チュートリアル通常戦後処理
            if (TutorialManager.IsFourthBattle())
            {
                // In the fourth tutorial battle, the resume is forwarded to the boss tutorial when
                // that component is present.
                var bossTut = gameObject.GetComponent<BattleBossTutorial>();
                if (bossTut != null)
                {
                    bossTut.OnResume();
                }
            }
        }
    }

    /// <summary>
    /// Stops recording, marks the result as a win and copies the summon stone continue flag from
    /// the runtime model. The result is passed to the result page through the pretask, with asset
    /// bundles and textures kept loaded.
    /// </summary>
    private void OnWinBattle()
    {
        var ep = Singleton<EveryplayManager>.Instance;
        ep.StopRecording();

        BattleResultModel resultModel = battleContext.GetResultModel();
        resultModel.win = true;
        resultModel.useSummonstoneContinued = BattleRuntimeModel.Get().useSummonstoneContinued;

        // アセットバンドルとテクスチャは破棄されないので再利用できる
        var task = new BattleEndPreTask(resultModel);
        task.SetUnloadAssetBundleAll(false);
        task.SetUnloadTextureAll(false, false);

        Singleton<PageSwitchManager>.Instance
             .SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, task, null);
    }

    private void OnLoseBattle()
    {
        var ep = Singleton<EveryplayManager>.Instance;
        // Recording is only paused here, unlike the stop calls in the other two handlers.
        ep.PauseRecording();

        // Set before switching pages so that onResume treats the next resume as a continue.
        battleContext.isSelectingContinue = true;

        // リザルトページへ移動
        BattleResultModel resultModel = battleContext.GetResultModel();
        resultModel.win = false;
        // The result and display models go to DataBase, where the continue page's pretask can find
        // them.
        Singleton<DataBase>.Instance.SetModel<BattleResultModel>(resultModel);

        var resultShowModel = battleContext.GetResultShowModel();
        Singleton<DataBase>.Instance.SetModel<BattleResultShowModel>(resultShowModel);

        Singleton<PageSwitchManager>.Instance
             .SwitchPage("battle_scene_pages/battle_result_continue_page",
                         PageSwitchManager.Effect.None,
                         PageSwitchManager.LoadType.Additional,
                         new EventBattleResultContinuePagePretask(),
                         null);
    }

    /// <summary>
    /// Competition loss handler. It stops recording, leaves the win field unchanged and passes the
    /// result model directly to the pretask, which also keeps asset bundles and textures loaded.
    /// </summary>
    private void OnLoseBattleOfCompetition()
    {
        var ep = Singleton<EveryplayManager>.Instance;
        ep.StopRecording();

        battleContext.isSelectingContinue = true;

        // リザルトページへ移動
        var resultModel = battleContext.GetResultModel();
        Singleton<DataBase>.Instance.SetModel<BattleResultModel>(resultModel);

        var resultShowModel = battleContext.GetResultShowModel();
        Singleton<DataBase>.Instance.SetModel<BattleResultShowModel>(resultShowModel);

        // アセットバンドルとテクスチャは破棄されないので再利用できる
        var task = new EventBattleResultContinuePagePretask(resultModel);
        task.SetUnloadAssetBundleAll(false);
        task.SetUnloadTextureAll(false, false);

        Singleton<PageSwitchManager>.Instance
             .SwitchPage("battle_scene_pages/battle_result_continue_page",
                         PageSwitchManager.Effect.None,
                         PageSwitchManager.LoadType.Additional,
                         task,
                         null);
    }

    /// <summary>
    /// Hides the battle UI camera's object and removes all children under the surface effect area.
    /// </summary>
    public void ChangeBattleResultView()
    {
        ui.uiCamera.gameObject.SetActive(false);
        GameObjectUtility.ClearChildren(battleContext.surfaceEffectCamera);
    }

    public void NoticeEnableBarrierClick()
    {
        // Has an effect only in the fourth tutorial battle, and only when the boss tutorial
        // component is attached.
        if (!TutorialManager.IsFourthBattle())
        {
            return;
        }

        var bossTut = gameObject.GetComponent<BattleBossTutorial>();
        if (bossTut != null)
        {
            bossTut.EnableBarrierClick();
        }
    }

}
