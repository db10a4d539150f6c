/*
 * Requests the main theme on open and passes false as PlayBGM's third flag, where the home pages
 * pass true; a missing clip is skipped without logging.
 */
using UnityEngine;

public class MenuCreditPage : PageRoot {

	protected override void onOpen(params object[] parameters) {
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "maintheme_full");
		if( clip != null ){
			SoundManager.Instance.PlayBGM(clip, true, false);
		}
	}

	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
