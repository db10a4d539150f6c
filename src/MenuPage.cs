/*
 * Draws a 300-by-50 IMGUI button at the top-left corner; clicking it calls
 * PageLoader.Instance.CleanLoad with home_page.
 */
using UnityEngine;

public class MenuPage : PageRoot {

	protected override void onOpen(params object[] parameters) {
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
	}

	void OnGUI() {
		if( GUI.Button ( new Rect(0, 0, 300, 50), "back to home" ) ) {
			PageLoader.Instance.CleanLoad("home_page");
		}
	}
}
