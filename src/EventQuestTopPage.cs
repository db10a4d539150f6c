/*
 * Looks up the bgm_home AudioClip under bgm and passes it to SoundManager.PlayBGM when the page
 * opens, with both flags true; the other hooks and OnGUI are empty.
 */
using UnityEngine;

public class EventQuestTopPage : PageRoot
{
	void OnGUI()
	{
	}

	protected override void onOpen(params object[] parameters) {
		AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_home");
		// A missing clip is logged and the method returns before PlayBGM is called.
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
