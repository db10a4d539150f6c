/*
 * Requests the bgm_quest_result clip when the page opens, logging an error and skipping playback
 * if it is missing.
 */
using UnityEngine;

public class QuestResultPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_quest_result");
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
}
