/*
 * Loads a tutorial conversation from outside the normal flow. The serif id and a range of orders
 * come either from a tutorial status lookup or from the caller. OnStartConnection reuses a cached
 * SerifListModel that has the same serif id and requests the list otherwise. Either way, textures
 * for the entries between the two orders are queued through the base class's addTextures.
 */
using UnityEngine;

/// <summary>
/// チュートリアルのフロー上は組み込まれていないハナシの取得
/// </summary>
public class TutorialConversationPagePretask : ConversationPagePretask {
	private int serif_id;
	private int from;
	private int to;

	/// <summary>
	/// 本物のハナシのIDを知らなくてもチュートリアルのステータスでハナシを取得できるようにしている
	/// </summary>
	/// <param name="status">チュートリアルのステータス</param>
	public TutorialConversationPagePretask (TutorialManager.TutorialStatus status, bool unload = false) {
		// The lookup is read as at least three values: serif id, first order and last order.
		var result = TutorialManager.GetTutorialConversationInfo (status);
		//idが0であることは無い
		serif_id = result [0];
		from     = result [1];
		to       = result [2];
		unloadPreviousTextures = unload;
	}

	public TutorialConversationPagePretask (int id, int from, int to, bool unload = false) {
		serif_id = id;
		this.from = from;
		this.to = to;
		unloadPreviousTextures = unload;
	}

	/// <summary>
	/// Overridden with an empty body, so any base class call to Init does no work for this task.
	/// </summary>
	protected override void Init() {}

	public override void OnStartConnection () {
		base.OnStartConnection();
		SerifListModel serifListModel = Singleton<DataBase>.Instance.GetModel<SerifListModel> ();
		// A missing list or a different cached serif id triggers a request, and the response
		// replaces the cached list.
		if (serifListModel == null || serifListModel.GetSerifId () != serif_id) {
			AddApiRequest(MsgPackDataAPI.CreateConnection<TutorialSerifListRes> ("/tutorial/getOtherSerif?serif_id=" + serif_id, OnReceiveTutorialSerifList));
		} else {
			addTextures(serifListModel);
		}
	}

	private void OnReceiveTutorialSerifList(TutorialSerifListRes res) {
		// インフォメーション取得が成功したら
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
			addTextures(res.serifList);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void addTextures(SerifListModel list) {
		// The from and to orders are converted to indexes into the list before the range is passed
		// on.
		int start   = list.GetSerifIndexDetailByOrder (from);
		int end     = list.GetSerifIndexDetailByOrder (to);
		addTextures (list, start, end);
	}
}
