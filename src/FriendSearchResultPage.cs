/*
 * Blocks NGUI input on suspend by setting NGUICamera's UICamera event mask to the LAYER_NONE bit,
 * and on resume clears the result controller's sorting flag at once, then restores the
 * LAYER_DEFAULT mask after one second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendSearchResultPage : PageRoot {
	
	public Camera NGUICamera;

	protected override void onOpen(params object[] parameters) {
	}

	protected override void onClose() {
	}
	
	protected override void onSuspend() {
		// UICamera を無効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
	}
	
	protected override void onResume(params object[] parameters) {
		// FindObjectOfType returns one active instance or null; a disabled controller keeps its
		// sorting value.
		FriendSearchResultPageController nguiCon = FindObjectOfType<FriendSearchResultPageController>();
		if (nguiCon != null && nguiCon.enabled) {
			nguiCon.sorting = false;
		}
		StartCoroutine(this.EnableCamera());
	}
	
	private IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1.0f);
		
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
	
	void OnGUI() {

	}
}
