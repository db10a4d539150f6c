/*
 * Page whose four PageRoot hooks are all empty, adding nothing beyond PageRoot.
 */
using UnityEngine;

public class MenuSettingPage : PageRoot {
	protected override void onOpen(params object[] parameters) {
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}
}
