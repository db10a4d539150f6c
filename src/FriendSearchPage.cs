/*
 * Page whose PageRoot hooks and OnGUI message are all empty, adding no behaviour.
 */
using UnityEngine;

public class FriendSearchPage : PageRoot {
	void OnGUI() {
	}

	protected override void onOpen(params object[] parameters) {
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
