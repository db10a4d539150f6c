/*
 * Task that queues nothing, since OnStartConnection is empty.
 */
using UnityEngine;

public class TutorialOpeningPagePretask : ConnectionTask {
	public TutorialOpeningPagePretask () {
	}

	public override void OnStartConnection() {
	}
}
