/*
 * Requests the bgm_story_guitar clip when the page opens; a missing clip logs an error and skips
 * playback.
 */
using UnityEngine;

public class TutorialPentagramPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_story_guitar");
		if(clip == null){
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
}
