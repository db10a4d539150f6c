/*
 * Prepares the pentagram screen by queueing its bar atlas, a fresh top model, user data and one
 * BGM bundle.
 */
using System.Collections.Generic;

public class PentagramPagePretask : ConnectionTask {
	public PentagramPagePretask () {
	}

	public override void OnStartConnection () {
		List<string> imgList = new List<string> ();
		imgList.Add ("pentagram_bar.png");
		AddTextureList ("atlas", imgList, false);

		// 「任命令は（変換）→ サーバーから新しい情報取得→ 表示」を実行する。
		Singleton<DataBase>.Instance.DeleteModel<PentagramTopModel> ();
		// The cached top model was just deleted, so the screen only sees what this request
		// returns.
		GetData<PentagramTopRequest,PentagramTopModel> (null);

		GetData<UserRequest,UserDataModel> (null);

		// BGMを再生する
		List<string> fileList = new List<string> ();
		// A flag of 1 selects the guitar story track; any other value plays the home BGM.
		if (PentagramPageController.pentagramBGMToPlay == 1) {
			fileList.Add ("bgm_story_guitar");
		} else {
			fileList.Add ("bgm_home");
		}
		AddAssetbundleList ("bgm", fileList, false, false);
	}
}
