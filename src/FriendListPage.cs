/*
 * On each resume, starts a coroutine that waits one second and then sets NGUICamera's UICamera
 * event mask to the LAYER_DEFAULT bit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListPage : PageRoot {

	/// <summary>
	/// Optional; when it is unassigned, EnableCamera ends without changing any mask.
	/// </summary>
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
