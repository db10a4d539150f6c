/*
 * Queues requests to switch scene or page, or to run a network pre-task alone, and drives each one
 * through a state machine advanced in Update: show a loading effect, wait for it, run the pre-task
 * through PreTaskRunner, load the page or scene through PageLoader or SceneLoader, hide the
 * effect, then run the success callback and start the next queued item. The public entry points
 * only enqueue an Item, so requests made mid-transition wait their turn. Flags set by effect
 * callbacks and the SceneLoader event are polled by Update. Maintenance, forced version-up,
 * pre-task cancellation and ban checks can redirect or abort the current transition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PageSwitchManager : Singleton<PageSwitchManager>
{
    /// <summary>
    /// Chooses which PageLoader method loadPage calls when the item has no scene. Null loads
    /// nothing and marks pre-task-only items. Additional also skips ResourceUnload in PreTaskRunner
    /// and skips the runtime footer update in setFooterMenu.
    /// </summary>
    public enum LoadType
    {
        Null,
        Normal,             // 消えるまで待機し、ロード
        Additional,         // ロード結果を付加し、消えるのを待たずにロード
        Clean,              // 消えるまで待機し、掃除してからロード
        Reload,             // なんとなくロード
        MustClean          // 強制的に掃除してからロード
    };
    /// <summary>
    /// Selects which NetUIController panel showLoading and hideLoading toggle. None and PretaskNone
    /// (and any value without a panel) mark the fade done at once, and after an in-scene load
    /// either of them sends Update straight to Finished without the FadeIn step.
    /// </summary>
    public enum Effect
    {
        None,
        Fade,
        Loading,
        InPageLoading,
        PretaskNone
    };

    /// <summary>
    /// Its NetUIProgressController receives the download progress of ProgressBar pre-tasks.
    /// </summary>
    public GameObject DownloadUI;			//ダウンロードUIのプレファブ(inspector上から指定)
    /// <summary>
    /// Shared error dialog; UI_ErrorInput uses its activeSelf to tell whether the dialog is already
    /// open.
    /// </summary>
    public GameObject ErrorUI;				//エラーUIのプレファブ(inspector上から指定)
    /// <summary>
    /// Found in the scene by Start when not assigned in the inspector; every effect panel goes
    /// through it.
    /// </summary>
    public NetUIController NetUICon;

    #region Property

    /// <summary>
    /// Read by IsMaintenance when a page is about to load; Start resets both flags to false.
    /// </summary>
    public bool isMaintenance { get; set; }         //メンテナンス状態フラグ
    public bool isViewMaintenance { get; set; }     //メンテナンスページ表示状態フラグ(一度メンテ画面を描画していたらtrue)

    #endregion

    // ページ遷移の予約
    class Item
    {
        /// <summary>
        /// An empty scene means the page loads inside the current scene; a non-empty one makes
        /// loadPage switch scene through SceneLoader. Empty scene and empty page together mean
        /// nothing is loaded.
        /// </summary>
        private string _scene;
        private string _page;
        private Effect _effect;
        private LoadType _loadType;
        /// <summary>
        /// ConnectionTask run before the load and then handed to the loader; null means the Pretask
        /// state goes straight to LoadPage.
        /// </summary>
        public ConnectionTask preTask;
		/// <summary>
		/// Invoked in the Finished state unless the runner was canceled; it also runs for items
		/// that had no pre-task, because only a canceled runner skips it.
		/// </summary>
		public Action onPretaskSuccess;
        /// <summary>
        /// Filled by DequeueIfNeeded with the persistent pages; each is passed to
        /// PageLoader.PreLoad after the load starts.
        /// </summary>
        private List<string> _preloadpages = new List<string>();

        public Item(string scene, string page, Effect effect, LoadType loadType, ConnectionTask preTask = null, Action onPretaskSuccess = null)
        {
            _scene = scene;
            _page = page;
            _effect = effect;
            _loadType = loadType;
            this.preTask = preTask;
			this.onPretaskSuccess = onPretaskSuccess;
        }

        public string scene
        {
            get { return _scene; }
        }

        public string page
        {
            get { return _page; }
        }

        public Effect effect
        {
            get { return _effect; }
        }

        public LoadType loadType
        {
            get { return _loadType; }
        }

        public void AddPreload(string page)
        {
            _preloadpages.Add(page);
        }

        public List<string> PreloadPage
        {
            get { return _preloadpages; }
        }

        //ロード中にメンテナンスになっていたら参照する
        public void SetMaintenancePage()
        {
            // The new MaintenancePagePretask replaces any earlier task, and Update goes back to
            // the Pretask state so it runs before the maintenance page loads.
            _scene = "main_scene";
            _page = "maintenance_page";
            preTask = new MaintenancePagePretask();
        }

		//ロード中にアプリのバージョンが上がっていたら参照する
		public void SetVersionUpPage()
		{
			// Only the target changes; the pre-task already run stays on the item and the load
			// continues in the same LoadPage step.
			_scene = "main_scene";
			_page = "version_up_page";
		}

		// 何も表示したくない場合
        public void SetEmptyPage()
        {
            // Used after a canceled pre-task: with both empty, LoadPage loads nothing and the item
            // only hides its effect and finishes.
            _scene = string.Empty;
            _page = string.Empty;
        }
    };


    //プレタスクの管理クラス
    private class PreTaskRunner
    {
        //状態フラグ
        private enum WorkState
        {
            PRETASK,
            WAIT_EFFECT,
            CANCELED
        }
        /// <summary>
        /// PRETASK while the connection is polled; WAIT_EFFECT after success and CANCELED after the
        /// API error dialog returns. Both of the latter make Process return true.
        /// </summary>
        private WorkState mState;

        private NetUIController netUICon;
        private ConnectionTask preTask;			//プレタスクオブジェクト
        private NetUIProgressController netProgressCtr;	//プログレスUIコントローラー
        private NetUIErrorController netErrorCtr;		//エラーUIコントローラー
        /// <summary>
        /// Keeps openConfirmDialog from refilling the dialog and registering a new return handler
        /// on every frame while it is shown.
        /// </summary>
        private bool isErrorDialog;				//ApiIerrorダイアログを開いているかどうか
        public bool Canceled
        {
            get { return mState == WorkState.CANCELED; }
        }

        /// <summary>
        /// initialize.
        /// </summary>
        public PreTaskRunner(ConnectionTask preTask, PageSwitchManager.LoadType loadType)
        {
            this.preTask = preTask;
            // Every load type but Additional calls ResourceUnload on the task before the
            // connection starts.
            if(loadType != PageSwitchManager.LoadType.Additional)
                preTask.ResourceUnload();
            
			//UI部品の取得
			netUICon = GameObject.FindObjectOfType<NetUIController>();
			
			//UIの初期化を行う
			UI_Init();

            //プレタスクの処理を開始する
			ConnectionTaskManager.Instance.StartConnection(preTask);

			// Set last, after StartConnection, so the first Process call already polls the running
			// connection.
			mState = WorkState.PRETASK;
        }
        /// <summary>
        /// Process this instance.
        /// </summary>
        public bool Process()
        {
            // Called once per frame from Update's WaitingPretask state. Any result from
            // CheckFinish other than Processing or Success leaves mState unchanged and returns
            // false, so polling simply continues.
            switch (mState)
            {
                case WorkState.PRETASK:
				ConnectionTaskManager.Res res = ConnectionTaskManager.Instance.CheckFinish();
                    switch (res)
                    {
                        case ConnectionTaskManager.Res.Processing:
						process();
                            break;
                        case ConnectionTaskManager.Res.Success:
                        finish();
                        mState = WorkState.WAIT_EFFECT;
                        break;
                    }
                    break;
	            case WorkState.CANCELED:
				case WorkState.WAIT_EFFECT:
					return true;
            }
            return false;
        }

        /// <summary>
        /// 状態遷移中で呼ばれる処理
        /// </summary>
        private void process()
        {
	        // Reads the connection manager's finer state to drive the progress bar, the API error
	        // dialog or the retry dialog while the task is still processing.
	        ConnectionTaskManager.State state = ConnectionTaskManager.Instance.GetState();
            // Only the Retry state passes true, which labels the dialog with error number 100; the
            // Error state takes the code from LoginFailurModel.
            bool doRetry = false;
			switch(state)
			{
				case ConnectionTaskManager.State.WaitDownloadAssetBundle:
				UI_DownloadAssetBundle();
				break;
				case ConnectionTaskManager.State.WaitDownloadTexture:
				break;
				case ConnectionTaskManager.State.ApiError:
				openConfirmDialog();
				break;
				case ConnectionTaskManager.State.Error:
                	// StartRetry runs only after the user pressed retry; until then this repeats
                	// every frame and just reads the dialog's flags.
                	if (UI_ErrorInput(doRetry)) ConnectionTaskManager.Instance.StartRetry();
		            break;
                case ConnectionTaskManager.State.Retry:
                    doRetry = true;
                    if (UI_ErrorInput(doRetry)) ConnectionTaskManager.Instance.StartRetry();
                break;
				default:
				break;
			}
        }

        /// <summary>
        /// 状態遷移が終了した時に呼ばれる処理
        /// </summary>
        private void finish()
        {
            // Pushes the final download count to the progress bar before the runner leaves
            // PRETASK.
            UI_DownloadAssetBundle();
        }

        //-----------UI制御処理に関する部分-------------
        /// <summary>
        /// それぞれのUISetTypeに応じてUIを初期化する処理
        /// </summary>
        private void UI_Init()
        {
            //UIを適応する場合
			if(preTask.uiType != ConnectionTask.UIType.None)
			{
				// Only ProgressBar changes anything: it turns on the download panel and caches the
				// progress controller from DownloadUI for UI_DownloadAssetBundle.
				switch(preTask.uiType)
				{
					case ConnectionTask.UIType.None: break;
					case ConnectionTask.UIType.Simple: break;
					case ConnectionTask.UIType.ProgressBar:
                        netUICon.SetNetUIActive(NetUIController.NetUIType.Download_Type, true);
                        netProgressCtr = Singleton<PageSwitchManager>.Instance.DownloadUI.GetComponent<NetUIProgressController>();
						break;
				}
			}
        }

		private void UI_DownloadAssetBundle()
		{
			//UIを適応しない場合は実行しない
			if(preTask.uiType != ConnectionTask.UIType.ProgressBar) return;

			// A total of zero means nothing to download, and returning here keeps SetProgress from
			// getting a zero maximum. Example: 3 of 10 bundles done calls SetProgress(3, 10,
			// Math_Lerp).
			int maxnum = ConnectionTaskManager.Instance.GetMaxAssetBundleDownloadNum();
			if(maxnum == 0) return;
			
			int num = ConnectionTaskManager.Instance.GetNowAssetBundleDownloadNum();
            Debug.Log("UI_DownloadAssetBundle" + num + "/" + maxnum);
			netProgressCtr.SetProgress(num, maxnum, NetUIProgressController.Effect.Math_Lerp);
		}


        /// エラー時にコールされるメソッド
        /// @param doRetry 再接続エラーかどうか
        /// @return 次に PreTask を実行する準備ができたかどうか
        bool UI_ErrorInput(bool doRetry)
        {
            // Polled every frame while the connection is in Error or Retry. The dialog is filled
            // and shown only while ErrorUI is inactive; later calls only read the button flags the
            // dialog sets.
            UICustomButtonMessage.noMessage = false;
            // ダイアログを開いていない場合はまずダイアログを開く
            if (!Singleton<PageSwitchManager>.Instance.ErrorUI.activeSelf)
            {
                netErrorCtr = Singleton<PageSwitchManager>.Instance.ErrorUI.GetComponent<NetUIErrorController>();

                netErrorCtr.ErrorMessage = ConnectionTaskManager.Instance.GetLastErrorMessage();

                if (doRetry)
                {
                    netErrorCtr.ErrorNo = 100; // 再接続
                }
                else
                {
                    // Without a LoginFailurModel, ErrorNo keeps whatever value the controller
                    // already held.
                    LoginFailurModel model = DataBase.Instance.GetModel<LoginFailurModel>();
                    if (model != null) netErrorCtr.ErrorNo = model.errorCode;
                }
                Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(true);

                // Cleared after the dialog is shown so a press left over from an earlier dialog
                // does not count as an answer to this one.
                netErrorCtr.IsRetry = false;
                netErrorCtr.IsCancel = false;
                netErrorCtr.IsRelogin = false;

                // リトライポリシー設定でキャンセルボタンの表示を切り替える
                if (preTask.retryType == ConnectionTask.RetryType.RetryOrCancel)
                {
                    // RetryOrCancel shows the cancel button; any other retry type hides it.
                    netErrorCtr.CancelButton.SetActive(true);
                }
                else
                {
                    netErrorCtr.CancelButton.SetActive(false);
                }
            }

            // Retry closes the dialog and returns true so the caller restarts the connection.
            if(netErrorCtr.IsRetry) 
            {
                Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(false);
                return true;
            }
			
            // Relogin drops every asset bundle, closes the dialog, returns the manager to Idle so
            // this runner is no longer polled, and logs in again; onFinishLogin then queues the
            // login page. No retry starts.
            if (netErrorCtr.IsRelogin) 
            {
                //アセットバンドルの破棄
                AssetbundleListModel.UnloadAllAssetbundle(false);
                Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(false);
                Singleton<PageSwitchManager>.Instance.StopLoadPage();
                
                LoginManager.Instance.Logout();
                LoginManager.Instance.AddLoginOnFinishCallBack(new LoginOnFinish(onFinishLogin));
                LoginManager.Instance.ReLogin();
                
                return false;
            }
			return false;
        }

        //ログインが再完了した時に呼ばれるコールバック関数
        void onFinishLogin()
        {
            // Clears the receive events, then queues a scene switch to the login page with a fresh
            // LoginPagePretask.
            ConnectionTaskManager.Instance.ResetReceiveEvent();
            Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask(true));
        }

        void openConfirmDialog()
        {
            // The return handler marks the run CANCELED, which makes Process return true and lets
            // Update blank the item and empty the queue.
            if( ! isErrorDialog )
            {
                NetUIErrorController errController = Singleton<PageSwitchManager>.Instance.ErrorUI.GetComponent<NetUIErrorController>();
                errController.ErrorMessage = ConnectionTaskManager.Instance.GetApiErrorMessages();
                int lastErrCode = ConnectionTaskManager.Instance.GetLastErrorCode();
                // Codes 999999 and 100001 are shown as they are, and their handler leaves ErrorUI
                // active; every other code is shown as 30000, and its handler also hides ErrorUI.
                if( lastErrCode == 999999 || lastErrCode == 100001 )
                {
                    errController.ErrorNo = lastErrCode;
                    errController.SetOnReturn( delegate(){
                        mState = WorkState.CANCELED;
                        isErrorDialog = false;
                    } );
                }
                else
                {
                    errController.ErrorNo = 30000;
                    errController.SetOnReturn( delegate(){
                        Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive( false );
                        mState = WorkState.CANCELED;
                        isErrorDialog = false;
                    } );
                }
                Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive( true );
                isErrorDialog = true;
            }
        }


        /// <summary>
        /// それぞれのUISetTypeに応じてUIをいじるのをやめてリセットする処理
        /// </summary>
        public void HideUI()
        {
            //UIを適応する場合
			if(preTask.uiType != ConnectionTask.UIType.None)
			{
                // Called from hideLoading; only ProgressBar tasks have a panel to turn off.
                switch (preTask.uiType)
                {
                    case ConnectionTask.UIType.None: break;
                    case ConnectionTask.UIType.Simple: break;
                    case ConnectionTask.UIType.ProgressBar:
                        netUICon.SetNetUIActive(NetUIController.NetUIType.Download_Type, false);
                        break;
                }
            }
        }
    }


    //状態遷移変数
    public enum State {
		/// <summary>
		/// IsPageSwitching is true in every state but Idle, and DequeueIfNeeded starts a new item
		/// only from Idle.
		/// </summary>
		Idle,
        		
		//新しいページロード開始
        StartLoading,

		//プレタスク処理行行なう
		Pretask,

		//エフェクト側が消えていくの待つ
		WaitingFadeOut,

		//プレタスクの処理待ち
		WaitingPretask,

		//ページロード開始
		LoadPage,

		//ページロード待機中
		WaitingLoad,

		//シーン移動待機中
		WaitingScene,

		//エフェクト側が出てくるの待つ
		FadeIn,

		//エフェクト処理待ち
		WaitingFadeIn,

		//処理が終わり、アイドリング状態へ遷移する
		Finished,
    };

    /// <summary>
    /// Creates the queue, so no request may be made before Start runs; it also subscribes
    /// onSceneLoaded so sceneChanged is raised after each scene load.
    /// </summary>
    void Start()
    {
        if (NetUICon == null)
        {
            NetUICon = GameObject.FindObjectOfType<NetUIController>();
        }

        isMaintenance = false;
        isViewMaintenance = false;
        itemQueue = new Queue<Item>();

        Singleton<SceneLoader>.Instance.OnSceneLoaded += onSceneLoaded;
    }

    public bool IsPageSwitching()
    {
        return state != State.Idle;
    }

    /// <summary>
    /// シーン移動する際に使用する
    /// </summary>
    /// <param name="nextScene">遷移先のシーン名</param>
    /// <param name="nextPage">遷移先のページ名</param>
    /// <param name="effect">演出</param>
	public void SwitchScene(string nextScene, string nextPage, Effect effect, ConnectionTask preTask = null)
    {
		// Scene switches always use Clean and carry no success callback; the footer menu is unset
		// now and restored by setFooterMenu once the queue drains.
		Enqueue(new Item(nextScene, nextPage, effect, LoadType.Clean, preTask));
        DequeueIfNeeded();
		FooterMenuUtility.UnsetFooterMenu();
    }

    /// <summary>
    /// ページ遷移する際に使用する
    /// </summary>
    /// <param name="nextPage">遷移先のページ名（現在のシーンで遷移）</param>
    /// <param name="effect">演出</param>
    /// <param name="loadType">PageLoaderでのロード時の挙動を指定</param>
	public void SwitchPage(string nextPage, Effect effect, LoadType loadType, ConnectionTask preTask = null, Action onSuccess = null)
    {
		// The empty scene keeps the load inside the current scene; unlike SwitchScene, the caller
		// chooses the load type and may pass a success callback.
		Enqueue(new Item(string.Empty, nextPage, effect, loadType, preTask, onSuccess));
        DequeueIfNeeded();
		FooterMenuUtility.UnsetFooterMenu();
    }

	/// <summary>
	/// Runs the pre task.
	/// </summary>
	/// <param name="preTask">Pre task.</param>
	public void RunPreTask(ConnectionTask preTask, Action onSuccess = null, Effect effect = Effect.PretaskNone)
	{
		// Without a task nothing is queued and onSuccess never runs. The item has empty scene and
		// page, so nothing loads, and the footer menu is not unset.
		if(preTask == null)return;
		Enqueue(new Item(string.Empty, string.Empty, effect, LoadType.Null, preTask, onSuccess));
		DequeueIfNeeded ();
	}

    /// <summary>
    /// Compares the new item with the last queued one, or with the running item when the queue is
    /// empty. A matching scene and page is rejected with a warning unless both are empty, so
    /// pre-task-only items are always kept. Example: two SwitchPage("p1", ...) calls in a row both
    /// carry scene "" and page "p1", so the second returns false and is dropped.
    /// </summary>
    bool CheckRepeatedItem(Item itemToBeEnqueued)
    {
        Item lastItem = null;
        if (itemQueue.Count > 0)
        {
            foreach (Item item in itemQueue)
            {
                lastItem = item;
            }
        }
        else if(state != State.Idle)
        {
            // When idle with an empty queue nothing is compared, even if currentItem is still set.
            lastItem = currentItem;
        }

        if (lastItem != null && lastItem.scene == itemToBeEnqueued.scene && lastItem.page == itemToBeEnqueued.page)
        {
            if (!(string.IsNullOrEmpty(itemToBeEnqueued.scene) && string.IsNullOrEmpty(itemToBeEnqueued.page)))
            {
                Debug.LogWarning(string.Format("同じsceneとpageが連続でロードしようとしています。後続のリクエストはキャンセルされます。{0}と{1}", itemToBeEnqueued, lastItem));
                return false;
            }
        }
        return true;

    }
    void Enqueue(Item item)
    {
        if (CheckRepeatedItem(item))
        {
            // The effect appears as soon as the item is accepted, not when it starts; loading
            // records this so StartLoading does not show it again. A rejected duplicate shows
            // nothing.
            if (item.effect != Effect.None)
            {
                showLoading(item.effect);
                loading = true;
            }

            itemQueue.Enqueue(item);
        }
    }

    // 処理中にロードしておきたいページはこのメソッド内に記述する
    void preloadPages()
    {

    }
    /// <summary>
    /// Registered with PageLoader as persistent and preloaded for every page item that targets
    /// main_scene, except the page being opened itself.
    /// </summary>
    private readonly string[] persistentPages = new string[]{
        "party_edit_page",
        "unit_top_page",
        "unit_sale_page",
        "unit_detail_page",
        "unit_list_page",
        "footer_menu_page"
    };

    /// <summary>
    /// Does nothing unless Idle, so calling it after each enqueue still starts only one item at a
    /// time; Finished calls it again to chain the next item.
    /// </summary>
    private void DequeueIfNeeded()
    {
        if (state == State.Idle)
        {
            if (itemQueue.Count > 0)
            {
                currentItem = itemQueue.Dequeue();
                if (!string.IsNullOrEmpty(currentItem.page))
                {
                    // Button messages stay suppressed while a page item runs; Finished and
                    // UI_ErrorInput turn them back on.
                    UICustomButtonMessage.noMessage = true;
                }

                state = State.StartLoading;
				if(currentItem.preTask != null)
				{
					// Called as the item is taken, before any fade, for every item that has a
					// pre-task.
					currentItem.preTask.OnStartConnectionWithFooterTask();
				}

                if (!string.IsNullOrEmpty(currentItem.page))
                {
                    Debug.Log("<b><color=green>SwitchPage: </color></b> " + (string.IsNullOrEmpty(currentItem.scene) ? string.Empty : currentItem.scene + " ") + currentItem.page);
                }
                else if (currentItem.preTask != null)
                {
                    Debug.Log("<b><color=green>RunPretask: </color></b> " + currentItem.preTask.GetType().ToString());
                }

                if (currentItem.page != string.Empty)
                {
                    SceneRoot sceneRoot = GameObject.FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
                    // && binds tighter than ||: true when the item stays in the current scene and
                    // that scene's root is named main_scene, or when the item targets main_scene
                    // directly. A SceneRoot must exist, since its name is read before either scene
                    // test.
                    if (sceneRoot.gameObject.name == "main_scene" && currentItem.scene == string.Empty || currentItem.scene == "main_scene")
                    {
                        // ロードしたいページをマスタに登録する
                        foreach (string page in persistentPages)
                        {
                            if (currentItem.page != page)
                            {
                                Singleton<PageLoader>.Instance.AddPersistentPage(page);
                                currentItem.AddPreload(page);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after each item finishes. A non-Additional page load whose pre-task was not canceled
    /// sets the footer for that page, and once nothing is running or queued the footer menu is set
    /// up again.
    /// </summary>
    void setFooterMenu(string page, LoadType loadType)
    {
        if (!string.IsNullOrEmpty(page) && loadType != LoadType.Null)
        {
            if (mPreTaskRunner == null || !mPreTaskRunner.Canceled)
            {
                if( loadType != LoadType.Additional ){
                    FooterMenuUtility.SetFooterMenuRuntime(page);
                }
            }
        }

        if (state == State.Idle && itemQueue.Count == 0)
        {
            FooterMenuUtility.SetFooterMenu();
        }
    }


    void setFooterPreTask(string scene, string page, LoadType loadType)
    {
        if (page != "login_page")
        {
            SceneRoot sceneRoot = GameObject.FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
            if (sceneRoot.gameObject.name == "main_scene" && scene == string.Empty || scene == "main_scene")
            {
                if (!string.IsNullOrEmpty(page) && loadType != LoadType.Null && loadType != LoadType.Additional)
                {
                    // メインシーンへの遷移の場合はフッターメニューのプレタスクに登録しておく
                    Enqueue(new Item(string.Empty, string.Empty, Effect.PretaskNone, LoadType.Null, new FooterMenuPagePretask(true)));
                }
            }
        }
    }

    /// <summary>
    /// Advances the current item by at most one state per frame; the fade and scene flags it waits
    /// on are set by callbacks.
    /// </summary>
    void Update()
    {
        switch (state)
        {
            case State.Idle:
                break;

            case State.StartLoading:
                // Skipped when Enqueue already showed the effect; the error dialog's return
                // handler is reset only on this path.
                if (!loading)
                {
                    showLoading(currentItem.effect);
                    ErrorUI.GetComponent<NetUIErrorController>().ResetReturn();
                }
                state = State.WaitingFadeOut;
                // Downloading is held until the fade-out reports done.
                ConnectionTaskManager.Instance.HoldDownloading = true;
                break;

            case State.WaitingFadeOut:
                if (fadeDone)
                {
                    state = State.Pretask;
                    ConnectionTaskManager.Instance.HoldDownloading = false;
                }
                break;

            case State.Pretask:
                if (currentItem.preTask == null)
                {
                    // Cleared so the cancel checks in Finished and setFooterMenu see null and
                    // treat the item as not canceled.
                    mPreTaskRunner = null;
                    state = State.LoadPage;
                }
                else
                {
                    // The runner starts the connection in its constructor, so this is where the
                    // network work begins.
                    mPreTaskRunner = new PreTaskRunner(currentItem.preTask, currentItem.loadType);
                    state = State.WaitingPretask;
                }
                break;

            case State.WaitingPretask:
                if (mPreTaskRunner.Process())
                {
                    if (mPreTaskRunner.Canceled)
                    {
                        // A canceled pre-task blanks the item and drops every queued request, so
                        // nothing loads and the effect is only hidden.
                        currentItem.SetEmptyPage();
                        itemQueue = new Queue<Item>();
                    }
                    state = State.LoadPage;
                }
                break;


            case State.LoadPage:
                //メンテナンスフラグ(接続が成功した段階で立てる)によって表示されるページと演出が強制的に変わる
                if (IsMaintenance())
                {
                    // Happens only on the first LoadPage after maintenance is flagged, since
                    // IsMaintenance sets isViewMaintenance; going back to Pretask runs the
                    // MaintenancePagePretask before the maintenance page loads.
                    currentItem.SetMaintenancePage();
                    currentItem.preTask.OnStartConnection();
                    state = State.Pretask;
                    return;
                }
				// Checked on every LoadPage, unlike maintenance, which is forced once.
				if (IsAppVersionUp()) {
					currentItem.SetVersionUpPage();
				}
                // Set before loadPage because loadPage can reach ShowBanUserError, which sets Idle
                // through StopLoadPage; the state check after the call then leaves Idle in place.
                state = State.WaitingLoad;
                // With both empty, nothing loads and WaitingLoad only waits for PageLoader to be
                // idle.
                if (!string.IsNullOrEmpty(currentItem.page) || !string.IsNullOrEmpty(currentItem.scene))
                {
                    if (loadPage() && state == State.WaitingLoad)
                    {
                        state = State.WaitingScene;
                    }
                }
                break;

            case State.WaitingLoad:
                // In-scene loads end when PageLoader is no longer Busy; items without a visible
                // effect skip the fade back in.
                if (!Singleton<PageLoader>.Instance.Busy)
                {
                    if (currentItem.effect == Effect.None || currentItem.effect == Effect.PretaskNone)
                    {
                        state = State.Finished;
                    }
                    else
                    {
                        state = State.FadeIn;
                    }
                }
                break;

            case State.WaitingScene:
                // sceneChanged is cleared in loadPage and set by onSceneLoaded, so only the scene
                // load started here ends this wait.
                if (sceneChanged)
                {
                    state = State.FadeIn;
                }
                break;

            case State.FadeIn:
                // hideLoading also hides the pre-task's progress panel.
                hideLoading(currentItem.effect);
                state = State.WaitingFadeIn;
                break;

            case State.WaitingFadeIn:
                if (fadeDone)
                {
                    NetUICon.SetNetUIActive(NetUIController.NetUIType.None, true);
                    state = State.Finished;
                    // Cleared so the next item shows its own effect in StartLoading unless Enqueue
                    // shows it first.
                    loading = false;

                }
                break;

            case State.Finished:
                // Copied because DequeueIfNeeded below may replace currentItem before
                // setFooterMenu runs.
                finishPage = currentItem.page;
                finishLoadType = currentItem.loadType;

				if(currentItem.onPretaskSuccess != null)
				{
					if(mPreTaskRunner == null ||! mPreTaskRunner.Canceled)
					{
						currentItem.onPretaskSuccess();
					}
				}

                // Back to Idle first, since DequeueIfNeeded starts the next item only from Idle;
                // setFooterMenu then sees whether anything is still running.
                state = State.Idle;
                UICustomButtonMessage.noMessage = false;
                DequeueIfNeeded();
                setFooterMenu(finishPage, finishLoadType);
                break;

            default:
                Debug.LogError("unknown state: " + state);
                break;
        }
    }

    /// <summary>
    /// fadeDone stays false until the NetUIController panel reports it is shown; effects with no
    /// panel call the callback at once, so WaitingFadeOut passes on the next frame.
    /// </summary>
    void showLoading(Effect effect)
    {
        System.Action onShowCallBack = delegate(){ fadeDone = true; };
        fadeDone = false;
        switch (effect)
        {
            case Effect.Loading:
                NetUICon.Activate(NetUIController.NetUIType.Loading_Type, onShowCallBack);
                break;

            case Effect.Fade:
                NetUICon.Activate(NetUIController.NetUIType.Fade_Type, onShowCallBack);
                break;

            case Effect.InPageLoading:
                NetUICon.Activate(NetUIController.NetUIType.InPageLoading_Type, onShowCallBack);
                break;

            default:
                onShowCallBack();
                break;
        }
    }

    /// <summary>
    /// Mirrors showLoading for the fade back in; the pre-task UI is hidden along with it whatever
    /// the effect is.
    /// </summary>
    void hideLoading(Effect effect)
    {
        System.Action onHideCallBack = delegate(){ fadeDone = true; };
        fadeDone = false;
        switch (effect)
        {
            case Effect.Loading:
                NetUICon.Deactivate(NetUIController.NetUIType.Loading_Type, onHideCallBack);
                break;

            case Effect.Fade:
                NetUICon.Deactivate(NetUIController.NetUIType.Fade_Type, onHideCallBack);
                break;

            case Effect.InPageLoading:
                NetUICon.Deactivate(NetUIController.NetUIType.InPageLoading_Type, onHideCallBack);
                break;

            default:
                onHideCallBack();
                break;
        }

        //プレタスク処理のUIコントローラを停止する
        if (mPreTaskRunner != null)
        {
            mPreTaskRunner.HideUI();
        }
    }

    /// <summary>
    /// Drops the current item and returns to Idle without running its callback, hiding effects or
    /// starting the queue; queued items wait for the next DequeueIfNeeded.
    /// </summary>
    public void StopLoadPage()
    {
        state = State.Idle;
        currentItem = null;
    }

    /// <summary>
    /// Persistent pages are preloaded only when the loaded scene is the one the current item asked
    /// for; sceneChanged is set for any scene.
    /// </summary>
    void onSceneLoaded(string scene, bool cached)
    {
        if (currentItem != null && scene == currentItem.scene)
        {
            preload();
        }
        sceneChanged = true;
    }

    void preload()
    {
        foreach (string page in currentItem.PreloadPage)
        {
            Singleton<PageLoader>.Instance.PreLoad(page);
        }
    }

    /// <summary>
    /// Uses the page prefab from a downloaded asset bundle when one exists, otherwise passes the
    /// page name. Returns true only when a scene switch was started, so Update waits on
    /// sceneChanged instead of PageLoader.
    /// </summary>
    bool loadPage()
    {
        GameObject assetData = null;

        bool willSwitchScene = false;

        // Cleared before the load starts so an earlier scene load cannot end WaitingScene.
        sceneChanged = false;

        if (AssetbundleListModel.hasAssetBundle("page", currentItem.page))
            assetData = AssetbundleListModel.getAssetBundle<GameObject>("page", currentItem.page);

        if (currentItem.scene == string.Empty)
        {
            switch (currentItem.loadType)
            {
                case LoadType.Null:
                    // なにもしない
                    break;
                case LoadType.Normal:
                    if (assetData == null)
                        Singleton<PageLoader>.Instance.Load(currentItem.page, currentItem.preTask);
                    else
                        Singleton<PageLoader>.Instance.Load(assetData, currentItem.preTask);
                    break;
                case LoadType.Additional:
                    if (assetData == null)
                        Singleton<PageLoader>.Instance.AddLoad(currentItem.page, currentItem.preTask);
                    else
                        Singleton<PageLoader>.Instance.AddLoad(assetData, currentItem.preTask);
                    break;

                case LoadType.Clean:
                    if (assetData == null)
                        Singleton<PageLoader>.Instance.CleanLoad(currentItem.page, currentItem.preTask);
                    else
                        Singleton<PageLoader>.Instance.CleanLoad(assetData, currentItem.preTask);
                    break;

                case LoadType.Reload:
                    if (assetData == null)
                        Singleton<PageLoader>.Instance.Reload(currentItem.page, currentItem.preTask);
                    else
                        Singleton<PageLoader>.Instance.Reload(assetData, currentItem.preTask);
                    break;

                case LoadType.MustClean:
                    if (assetData == null)
                        Singleton<PageLoader>.Instance.MustCleanLoad(currentItem.page, currentItem.preTask);
                    else
                        Singleton<PageLoader>.Instance.MustCleanLoad(assetData, currentItem.preTask);
                    break;
                default:
                    Debug.LogError("unexpected load type: " + currentItem.loadType);
                    break;
            }
            // In-scene loads preload now; scene loads preload in onSceneLoaded once the scene
            // exists.
            preload();
        }
        else
        {
            // Any non-empty scene goes through SceneLoader.CleanLoad, whatever load type the item
            // has.
            willSwitchScene = true;
            if (assetData == null)
                Singleton<SceneLoader>.Instance.CleanLoad(currentItem.scene, currentItem.page, currentItem.preTask);
            else
                Singleton<SceneLoader>.Instance.CleanLoad(currentItem.scene, assetData, currentItem.preTask);
        }

        // BAN ユーザに
        if (currentItem.page != "login_page" && IsBanUser())
        {
            // Checked after the load was started; the ban dialog replaces the transition and
            // leaves the manager Idle.
            ShowBanUserError();
        }

        return willSwitchScene;
    }

    /// <summary>
    /// フラグ状態によってページロード時の状態を上書きする
    /// </summary>
    /// <returns></returns>
    bool IsMaintenance()
    {
        // Once this returns true it sets isViewMaintenance, so later calls return false while that
        // flag stays set. It also returns false when no SceneRoot or PageLoader exists to show the
        // page.
        if (isMaintenance && !isViewMaintenance)
        {
            //シーンがなかったら実行しない
            SceneRoot scene = GameObject.FindObjectOfType(typeof(SceneRoot)) as SceneRoot;
            if (scene == null)
            {
                return false;
            }

            //PageLoaderがなかったら実行しない
            PageLoader loader = GameObject.FindObjectOfType(typeof(PageLoader)) as PageLoader;
            if (loader == null)
            {
                return false;
            }
            isViewMaintenance = true;
            return true;
        }
        return false;
    }

    public void ShowBanUserError()
    {
        // Hides the effect and stops the transition before showing the dialog; a UserDataModel
        // must exist. banType 0, 1 and 2 map to error numbers 241, 242 and 243, and any other
        // value leaves 0.
        hideLoading(currentItem.effect);
        StopLoadPage();
        UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        NetUIErrorController errController = (NetUIErrorController)ErrorUI.GetComponent<NetUIErrorController>();
        int errorNo = 0;
        switch(userModel.banUserData.banType)
        {
            case 0: // "時間制限つき"
                errorNo = 241;
                break;
            case 1: // "無制限"
                errorNo = 242;
                break;
            case 2: // "機能制限"
                errorNo = 243;
                break;
        }
        errController.ErrorNo = errorNo;
        errController.CustomMessage = userModel.banUserData.customMessage;
        Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(true);
    }

    public bool IsBanUser()
    {
        UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userModel == null || userModel.banUserData == null)
        {
            return false;
        }
        // A user counts as banned only when the ban record's uid matches the current user's uid.
        if (userModel.banUserData.uid == userModel.uid)
            return true;
        return false;
    }

    public static bool IsAppVersionUp()
    {
        UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userModel == null || userModel.appVersion == null)
        {
            return false;
        }
        if (userModel.appVersion.isReview) // Review Mode なら強制アプデしない
            return false;
        if (userModel.appVersion.isNeedUpdate)
            return true;
        return false;
    }


    private PreTaskRunner mPreTaskRunner;           //現在実行しているプレタスクの処理（各スクリプトからイベント登録する）
    private State state = State.Idle;              //状態グラフの変数

    private Queue<Item> itemQueue;                  //ページ遷移予約キュー
    private Item currentItem;                       //現在処理中のページ遷移オブジェクト
    /// <summary>
    /// Set by the show and hide callbacks; polled by WaitingFadeOut and WaitingFadeIn.
    /// </summary>
    private bool fadeDone;
    private bool sceneChanged;
    /// <summary>
    /// True from the moment Enqueue shows an effect until WaitingFadeIn finishes; StartLoading
    /// checks it to avoid showing the effect twice.
    /// </summary>
    private bool loading = false;
    private string finishPage;
    private LoadType finishLoadType;

}
