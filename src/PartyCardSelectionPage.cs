/*
 * During the first party-select tutorial, onOpen narrows NGUICamera's UICamera event mask to the
 * LAYER_NONE bit so touches are ignored. Each resume restores the LAYER_DEFAULT mask after a
 * delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PartyCardSelectionPage : PageRoot
{
	public Camera NGUICamera;

	protected override void onOpen(params object[] parameters)
	{
		// Outside that tutorial, opening leaves the mask as it was.
		if (this.NGUICamera != null && TutorialManager.IsFirstPartySelect()) //チュートリアルなら、透明にしている間にUIを触らせない
		{
			this.NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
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
		// The delay here is 0.8 seconds; the other pages wait one full second.
		yield return new WaitForSeconds(0.8f);
		
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
