using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root component of every page prefab. PageLoader drives the hooks; the static history holds
/// the names of the pages left behind, newest on top.
/// </summary>
public class PageRoot : MonoBehaviour
{
	private static List<string> history = new List<string>();
	internal bool opened;

	public static void PushHistory(string page)
	{
		history.Add(page);
	}

	// The newest page name, removed; null when the history is empty.
	public static string PopHistory()
	{
		string page = PeekHistory();
		if (page != null) history.RemoveAt(history.Count - 1);
		return page;
	}

	public static string PeekHistory()
	{
		return history.Count > 0 ? history[history.Count - 1] : null;
	}

	public void Open(params object[] parameters)
	{
		gameObject.SetActive(true);
		opened = true;
		onOpen(parameters);
	}

	public void Close()
	{
		onClose();
	}

	public void Suspend()
	{
		onSuspend();
		gameObject.SetActive(false);
	}

	public void Resume(params object[] parameters)
	{
		gameObject.SetActive(true);
		onResume(parameters);
	}

	// Hooks for the page; a page overrides the ones it needs.
	protected virtual void onOpen(params object[] parameters) { }
	protected virtual void onClose() { }
	protected virtual void onSuspend() { }
	protected virtual void onResume(params object[] parameters) { }
}
