/*
 * Page shell for unit union. Opening and resuming both start a one-second delayed input enable and
 * initialize the child controller. Initialization happens only when parameters[0], which must
 * exist, is a UnitUnionPagePretask.
 */
using UnityEngine;
using System.Collections;

public class UnitUnionPage : PageRoot
{
	public Camera NGUICamera;

	
	protected override void onOpen(params object[] parameters)
	{
		onResume(parameters);
	}
	
	
	protected override void onClose()
	{
	}
	
	protected override void onSuspend()
	{
	}
	
	protected override void onResume(params object[] parameters)
	{
		StartCoroutine(EnableCamera());
		
		
		UnitUnionPageController controller = GetComponentInChildren<UnitUnionPageController>();
		UnitUnionPagePretask preTask = parameters[0] as UnitUnionPagePretask;
		if (controller != null && preTask != null) {			
           controller.Init();
        }
	}
	
	void OnGUI()
	{
	}
	
	IEnumerator EnableCamera()
	{	
		yield return new WaitForSeconds(1);
		
		// If no camera is assigned, input stays as it was.
		if(NGUICamera != null)
		{	
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
		}
	}
}
