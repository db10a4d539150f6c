/*
 * Treats opening like resuming. Both start the one-second restore of the LAYER_DEFAULT mask, and
 * both call Init on a UnitListPageController on this object or its children when the first
 * parameter is a UnitListPretask.
 */
using UnityEngine;
using System.Collections;

public class UnitListPage : PageRoot {

	public Camera NGUICamera;
	
	protected override void onOpen(params object[] parameters) {
		onResume(parameters);
	}
	
	protected override void onClose() {
	}
	
	protected override void onSuspend() {
	}
	
	protected override void onResume(params object[] parameters) {
		StartCoroutine(this.EnableCamera());
		UnitListPageController controller = this.GetComponentInChildren<UnitListPageController>();
		// A null or empty array, or a first element of another type, yields null, so Init is
		// skipped.
		UnitListPretask pretask = (parameters != null && parameters.Length > 0) ? parameters [0] as UnitListPretask : null;
		
		if (controller != null && pretask != null) {
			controller.Init ();
		}
	}

	void OnGUI (){
	}
	
	private IEnumerator EnableCamera()
	{
		yield return new WaitForSeconds(1.0f);
		
		// UICamera を有効にする.
		if(this.NGUICamera != null) {
			this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
}
