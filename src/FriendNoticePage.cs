/*
 * Turns NGUI input off and on around suspension: onSuspend at once narrows NGUICamera's UICamera
 * event mask to the LAYER_NONE bit, and onResume restores the LAYER_DEFAULT mask only after one
 * second, so touches stay blocked during that delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendNoticePage : PageRoot {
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
		// Several resumes within one second each start a coroutine; each one writes the same mask.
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
