/*
 * One second after each resume, sets NGUICamera's UICamera event mask to the LAYER_DEFAULT bit so
 * NGUI touches reach that layer; the other hooks are empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitSalePage : PageRoot {
	public Camera NGUICamera;
	
	protected override void onOpen(params object[] parameters) {
		
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {

	}
	
	protected override void onResume(params object[] parameters) {
		StartCoroutine(this.EnableCamera());
	}

	void OnGUI() {
		
	}
	
	private IEnumerator EnableCamera()
	{
		// On scaled time, so the restore waits while Time.timeScale is zero.
		yield return new WaitForSeconds(1.0f);
		
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
