using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the tutorial pentagram page: the pentagram data and user as on the pentagram page, its
/// music, and the tutorial conversation the page plays from its 15th line.
/// </summary>
public class TutorialPentagramPagePretask : ConversationPagePretask
{
	private const int SERIF_ID = 10032;
	private const int FIRST_INDEX = 14;

	public TutorialPentagramPagePretask()
	{
	}

	protected override void Init()
	{
		AddTextureList("atlas", new List<string> { "pentagram_bar.png" }, false);
		Singleton<DataBase>.Instance.DeleteModel<PentagramTopModel>();
		GetData<PentagramTopRequest, PentagramTopModel>(null);
		GetData<UserRequest, UserDataModel>(null);
		AddAssetbundleList("bgm", new List<string> { "bgm_story_guitar" }, false, false);

		// The conversation is reused when it is already stored, as after the tutorial conversation page.
		SerifListModel serifList = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
		if (serifList == null || serifList.GetSerifId() != SERIF_ID) {
			AddApiRequest(MsgPackDataAPI.CreateConnection<TutorialSerifListRes>("/tutorial/getOtherSerif?serif_id=" + SERIF_ID, OnReceiveTutorialSerifList));
		} else {
			addTextures(serifList, FIRST_INDEX, serifList.serifList.Length - 1);
		}
	}

	private void OnReceiveTutorialSerifList(TutorialSerifListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<SerifListModel>(res.serifList);
			addTextures(res.serifList, FIRST_INDEX, res.serifList.serifList.Length - 1);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
