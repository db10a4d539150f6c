/*
 * Lets callers reserve textures in TextureListModel and then start loading them. StartLoad passes
 * an empty BackgroundLoadTask to PageSwitchManager as a pre-task with no effect, with asset bundle
 * and texture unloading both turned off on the task.
 */
using System;
using CoroutineExtention;
using UnityEngine;

public class BackgroundLoader : MonoBehaviour
{
	private class BackgroundLoadTask : ConnectionTask
	{
	}
	
	// Action
	private Action _onLoaded;
	#region Connection medthod to render BG
	
	//Static wrapper

	public static void AddTexture(string category, string fileName, bool isProtected = false)
	{
		TextureListModel.ReserveLoad(category, fileName, isProtected);
	}
	
	public static void AddTexture(string category, string fileName, Action<TextureModel> onLoaded, bool isProtedted = false)
	{
		TextureListModel.ReserveLoad(category, fileName, onLoaded, isProtedted);
	}
	
	public static void StartLoad( Action onFinished = null)
	{
		// A no-op default ensures PageSwitchManager never receives a null finish callback.
		if(onFinished == null) onFinished = DoNotiong;

		var task = new BackgroundLoadTask();
		task.SetUnloadAssetBundleAll(false);
		task.SetUnloadTextureAll(false);
		Singleton<PageSwitchManager>.Instance.RunPreTask(task, onFinished, PageSwitchManager.Effect.PretaskNone);
	}
	
	
	static void DoNotiong()
	{
	}
	#endregion 
}
