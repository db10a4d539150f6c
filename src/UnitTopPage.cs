/*
 * Page shell for the unit list. Opening runs the same path as resuming: input is enabled one
 * second later, and the child controller is set up from the pretask in parameters[0], which must
 * hold at least one element.
 */
using UnityEngine;
using System.Collections;

public class UnitTopPage : PageRoot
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
		
		UnitTopPageController controller = GetComponentInChildren<UnitTopPageController>();
		UnitTopPretask preTask = parameters[0] as UnitTopPretask;
		
        if (controller != null && preTask != null) {			
			switch(preTask.ListMode)
			{
            case UnitTopPretask.Mode.Select:
				// The static value is never reset here, so Normal mode keeps a 3 left by an
				// earlier Select.
				UnitTopPageController.PageSettings = 3;
				break;
            case UnitTopPretask.Mode.Normal:
				break;
			}
			   
           controller.Init();
        }
	}
	
	void OnGUI()
	{
	}
	
	IEnumerator EnableCamera()
	{	
		// WaitForSeconds counts scaled time, so the delay stretches if time runs slower.
		yield return new WaitForSeconds(1);
		
		if(NGUICamera != null)
		{	
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<Config.LAYER_DEFAULT;
		}
	}
}
