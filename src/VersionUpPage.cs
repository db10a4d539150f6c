/*
 * Page whose open, close, suspend and resume lifecycle hooks all do nothing.
 */
using UnityEngine;

public class VersionUpPage : PageRoot
{
	protected override void onOpen(params object[] parameters)
	{
	}
	
	protected override void onClose()
	{
		
	}
	
	protected override void onSuspend()
	{
		
	}
	
	protected override void onResume(params object[] parameters)
	{
	}
}
