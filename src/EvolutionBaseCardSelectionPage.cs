/*
 * One second after each resume, sets the UICamera event mask on NGUICamera to a single-bit mask
 * for Config.LAYER_DEFAULT, so NGUI touches reach that layer again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EvolutionBaseCardSelectionPage : PageRoot {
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
		// WaitForSeconds runs on scaled time, so the mask is not restored while Time.timeScale is
		// zero.
		yield return new WaitForSeconds(1.0f);
		
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
