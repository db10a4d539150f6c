using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// このクラスはシングルトンです。ConnectionTaskManager.Instanceを使ってください。
/// Runs one ConnectionTask: sends its API requests through APIManager, then downloads the reserved
/// textures and asset bundles. PageSwitchManager polls CheckFinish and GetState and shows the
/// retry and API error dialogs; StartRetry resends what failed.
/// </summary>
public class ConnectionTaskManager : Singleton<ConnectionTaskManager>
{
	public enum Res
	{
		None,
		Processing,
		Success
	}

	public enum State
	{
		Idle,
		Connecting,
		WaitDownloadTexture,
		WaitDownloadAssetBundle,
		Retry,		// 通信エラー: 再送できる
		Error,		// ログイン失敗 (LoginFailurModel)
		ApiError,	// サーバーがエラーのstatusを返した、または再送しても通信できない
		Finished
	}

	// Network errors are offered for resending this many times, then shown as ERROR_LOGIN_ERROR.
	const int RETRY_MAX = 3;

	// While set (during the fade-out of a page switch), downloads wait.
	public bool HoldDownloading { get; set; }

	private ConnectionTask task;
	private State state = State.Idle;
	private State resumeState;
	private List<APIRequestBase> requests = new List<APIRequestBase>();
	private List<AssetbundleModel> waitingBundles = new List<AssetbundleModel>();
	private int textureNum;
	private int textureDoneNum;
	private int assetBundleNum;
	private int assetBundleDoneNum;
	private int retryCount;
	private string lastErrorMessage = string.Empty;
	private List<string> apiErrorMessages = new List<string>();
	private int lastErrorCode;

	public void StartConnection(ConnectionTask task)
	{
		// Requests a canceled task left failed are not sent again with this one.
		if (state == State.Retry || state == State.Error || state == State.ApiError) {
			Singleton<APIManager>.Instance.Reset();
		}
		this.task = task;
		requests.Clear();
		waitingBundles.Clear();
		textureNum = textureDoneNum = assetBundleNum = assetBundleDoneNum = 0;
		retryCount = 0;
		lastErrorMessage = string.Empty;
		apiErrorMessages.Clear();
		lastErrorCode = 0;
		Singleton<DataBase>.Instance.DeleteModel<LoginFailurModel>();
		Singleton<APIManager>.Instance.SetErrorEvent(onError);
		state = State.Connecting;
		sendQueuedAPI();
	}

	// Success events may queue further requests on the task; they are sent as they appear.
	private void sendQueuedAPI()
	{
		for (APIRequestBase api = task.GetNextAPI(); api != null; api = task.GetNextAPI()) {
			requests.Add(api);
			Singleton<APIManager>.Instance.StartConnection(api);
		}
	}

	public Res CheckFinish()
	{
		switch (state) {
		case State.Idle:
			return Res.None;
		case State.Connecting:
			sendQueuedAPI();
			if (!HoldDownloading && requests.TrueForAll(isDone)) {
				startTextures();
			}
			break;
		case State.WaitDownloadTexture:
			if (textureDoneNum == textureNum) {
				startAssetBundles();
			}
			break;
		case State.WaitDownloadAssetBundle:
			if (assetBundleDoneNum == assetBundleNum) {
				AssetbundleListModel.OnFinishLoading();
				state = State.Finished;
			}
			break;
		}
		return state == State.Finished ? Res.Success : Res.Processing;
	}

	// APIManager drops version-dependent requests after an app version-up without sending them.
	private static bool isDone(APIRequestBase api)
	{
		MsgPackDataAPI mp = api as MsgPackDataAPI;
		return api.IsFinished || (mp != null && !mp.VersionIndependent && PageSwitchManager.IsAppVersionUp());
	}

	private void startTextures()
	{
		List<TextureModel> list = TextureListModel.GetShouldLoadList();
		textureNum = list.Count;
		textureDoneNum = 0;
		state = State.WaitDownloadTexture;
		foreach (TextureModel model in list) {
			Singleton<APIManager>.Instance.StartConnection(TextureAPI.CreateConnection(model.GetLoadUrl(), null, (res, url) => {
				model.SetTexture(res.texture);
				textureDoneNum++;
			}));
		}
	}

	private void startAssetBundles()
	{
		waitingBundles = AssetbundleListModel.GetShouldLoadList();
		assetBundleNum = waitingBundles.Count;
		assetBundleDoneNum = 0;
		state = State.WaitDownloadAssetBundle;
		startReadyAssetBundles();
	}

	// A bundle starts once the bundles it depends on are loaded. A load that ends at once starts the
	// ready ones itself, so one it has started is not started again here.
	private void startReadyAssetBundles()
	{
		foreach (AssetbundleModel model in waitingBundles.FindAll(m => !m.IsShouldResolveDependency())) {
			if (!waitingBundles.Remove(model)) continue;
			Singleton<APIManager>.Instance.StartConnection(AssetBundleAPI.CreateConnection(model.GetServerPath(), (bundle, data) => {
				model.SetAssetbundle(bundle);
				assetBundleDoneNum++;
				startReadyAssetBundles();
			}));
		}
	}

	/// <summary>
	/// APIManager's error event. A request that got an answer failed with its status (API error);
	/// one without an answer, or a download (request null), failed to connect.
	/// </summary>
	private void onError(string error, APIRequestBase request)
	{
		if (request == null ? state != State.WaitDownloadTexture && state != State.WaitDownloadAssetBundle : !requests.Contains(request)) {
			return;
		}
		if (state != State.Retry && state != State.Error && state != State.ApiError) {
			resumeState = state;
		}
		MsgPackDataAPI api = request as MsgPackDataAPI;
		if (api != null && api.IsFinished) {
			lastErrorCode = api.sysErrorStatus;
			apiErrorMessages.Add(api.sysErrorMessage);
			if (Singleton<DataBase>.Instance.GetModel<OnErrorModel>() == null) {
				OnErrorModel model = ScriptableObject.CreateInstance<OnErrorModel>();
				model.category = OnErrorModel.ErrorCategory.API_ERROR;
				model.header = new MsgPackDataHeader { status = api.sysErrorStatus, errorMessage = api.sysErrorMessage };
				Singleton<DataBase>.Instance.SetModel<OnErrorModel>(model);
			}
			state = Singleton<DataBase>.Instance.GetModel<LoginFailurModel>() != null ? State.Error : State.ApiError;
			return;
		}
		lastErrorMessage = error;
		if (retryCount < RETRY_MAX) {
			state = State.Retry;
		} else {
			lastErrorCode = NetUIErrorController.ERROR_LOGIN_ERROR;
			apiErrorMessages.Add(error);
			state = State.ApiError;
		}
	}

	public void StartRetry()
	{
		retryCount++;
		state = resumeState;
		Singleton<APIManager>.Instance.RetryConnection();
		Singleton<APIManager>.Instance.RetryTextureConnection();
		Singleton<APIManager>.Instance.RetryAssetBundleConnection();
	}

	public State GetState()
	{
		return state;
	}

	public int GetMaxAssetBundleDownloadNum()
	{
		return assetBundleNum;
	}

	public int GetNowAssetBundleDownloadNum()
	{
		return assetBundleDoneNum;
	}

	public string GetLastErrorMessage()
	{
		return lastErrorMessage;
	}

	public string GetApiErrorMessages()
	{
		return string.Join("\n", apiErrorMessages.ToArray());
	}

	public int GetLastErrorCode()
	{
		return lastErrorCode;
	}

	/// <summary>
	/// Drops the running task and every waiting request (before a re-login).
	/// </summary>
	public void FinishAllTask()
	{
		task = null;
		requests.Clear();
		waitingBundles.Clear();
		state = State.Idle;
		Singleton<APIManager>.Instance.FinishAllApi();
	}

	/// <summary>
	/// After a re-login: forgets every request still held, failed ones included, and takes back
	/// APIManager's error event that pages may have replaced.
	/// </summary>
	public void ResetReceiveEvent()
	{
		FinishAllTask();
		Singleton<APIManager>.Instance.Reset();
		Singleton<APIManager>.Instance.SetErrorEvent(onError);
	}
}
