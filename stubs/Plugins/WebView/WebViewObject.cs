// Stand-in for the unity-webview plug-in (WebViewObject) and the Windows editor's UnityWebView: keep URL and visibility.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> callback;
	public string Url { get; private set; }
	public bool Visibility { get; private set; }

	public void Init(Action<string> cb)
	{
		callback = cb;
	}

	public void OnDestroy()
	{
		callback = null;
		Url = null;
		Visibility = false;
	}

	public void LoadURL(string url)
	{
		Url = url;
	}

	public void SetVisibility(bool v)
	{
		Visibility = v;
	}

	public void SetMargins(int left, int top, int right, int bottom) { }

	// A page's script reaches the game through Unity.call('msg'); that call is passed to the callback as the page would.
	public void EvaluateJS(string js)
	{
		const string call = "Unity.call(";
		int i = js.IndexOf(call);
		if (i < 0 || callback == null) return;
		string arg = js.Substring(i + call.Length).TrimEnd(' ', ';', ')');
		callback(arg.Trim('\'', '"'));
	}
}

public class UnityWebView : MonoBehaviour
{
	public string Url;

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void LoadURL(string url)
	{
		Url = url;
	}

	public void ExecuteJS(string js) { }
}
