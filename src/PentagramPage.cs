/*
 * On open, picks the music from the static PentagramPageController.pentagramBGMToPlay and passes
 * it to PlayBGM, logging and skipping a missing clip.
 */
using UnityEngine;

public class PentagramPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
		string clipString;
		// Only the value 1 selects bgm_story_guitar; 0, 2 or any other value falls back to
		// bgm_home.
		if(PentagramPageController.pentagramBGMToPlay == 1) {
			clipString = "bgm_story_guitar";
		} else {
			clipString = "bgm_home";
		}
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", clipString);
		if(clip == null) {
			Debug.LogError("BGMリソース存在しない！");
			return;
		}
		SoundManager.Instance.PlayBGM(clip, true, true);
	}

	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}

	void OnGUI() {
	}
}
