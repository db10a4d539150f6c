/*
 * One second after each resume, sets the event masks on two UICameras: MainCamera gets the
 * LAYER_DEFAULT bit and Front2DCamera the LAYER_FRONT2D bit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartyEditPage : PageRoot {
	
	public Camera MainCamera;
	public Camera Front2DCamera;

	protected override void onOpen(params object[] parameters) {
	}

	protected override void onClose() {
	}

	protected override void onSuspend() {
	}

	protected override void onResume(params object[] parameters) {
		StartCoroutine(this.EnableCamera());
	}

	IEnumerator EnableCamera (){
		yield return new WaitForSeconds(1.0f);
		
		// UICamera を有効にする.
		if(this.MainCamera != null) {
			this.MainCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		// Each camera is optional on its own; an unassigned one is skipped without affecting the
		// other.
		if(this.Front2DCamera != null) {
			this.Front2DCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_FRONT2D;
		}
	}
}
