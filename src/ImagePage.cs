/*
 * Page whose only behaviour is calling the static PageRoot.PopHistory each time it is suspended.
 */
using UnityEngine;

public class ImagePage : PageRoot {

	protected override void onOpen(params object[] parameters) {
		
	}
	
	protected override void onClose()
	{
	}

	protected override void onSuspend()
	{
		PageRoot.PopHistory ();
	}

	protected override void onResume(params object[] parameters)
	{
	}

	void OnGUI() {
	}		
}
