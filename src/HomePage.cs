/*
 * Hands the bgm_home clip to SoundManager.PlayBGM both when the page opens and when it resumes, so
 * coming back to this page repeats the music request; a missing clip is logged and skips playback.
 */
using UnityEngine;

public class HomePage : PageRoot {
	void OnGUI (){
	}


	protected override void onOpen(params object[] parameters) {
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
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
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
		if(clip == null) {
			Debug.LogError("BGMリソース存在しない！");
			return;
		}
		SoundManager.Instance.PlayBGM(clip, true, true);
	}
}
