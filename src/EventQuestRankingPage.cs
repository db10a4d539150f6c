/*
 * Page whose four PageRoot hooks and Unity OnGUI message are all empty, adding no behaviour of its
 * own.
 */
using UnityEngine;

public class EventQuestRankingPage : PageRoot {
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
