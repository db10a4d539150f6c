/*
 * Looks up the bgm_home clip under bgm and passes it to SoundManager.PlayBGM when the page opens;
 * a missing clip is logged and playback skipped.
 */
using UnityEngine;

public class MenuTopPage : PageRoot {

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
	}
	
	void OnGUI() {
	}
}
