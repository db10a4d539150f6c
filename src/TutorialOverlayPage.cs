/*
 * On open, calls the string overload of PlayBGM with field, without looking up a clip first.
 */
using UnityEngine;

public class TutorialOverlayPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
		SoundManager.Instance.PlayBGM("field", true);
	}

	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
