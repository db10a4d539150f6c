/*
 * On open, plays bgm_kingdom during the first normal-summon tutorial and bgm_home otherwise; a
 * missing clip is logged and playback skipped.
 */
using UnityEngine;

public class SummonTopPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
		// Both branches below overwrite this value.
		string clipString = string.Empty;
		if(TutorialManager.IsFirstNormalSummon()) {
			clipString = "bgm_kingdom";
		} else {
			clipString = "bgm_home";
		}
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", clipString);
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

	void OnGUI() {
	}
}
