/*
 * Downloads one asset bundle with Unity's WWW, in a coroutine on a GameObject created for it.
 * CreateConnection stores the URL and a completion callback. Connection starts the download and
 * reports progress once per frame while it runs. It then passes the bundle and its raw bytes to
 * onReceive, or an error text prefixed with the URL to onError.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads one asset bundle; APIManager runs it (Connection) and destroys its object when done.
/// </summary>
public class AssetBundleAPI : MonoBehaviour
{
	private string url;
	private Action<AssetBundle, byte[]> onFinish;

	public static AssetBundleAPI CreateConnection(string url, Action<AssetBundle, byte[]> onFinish)
	{
		AssetBundleAPI api = new GameObject("AssetBundleAPI").AddComponent<AssetBundleAPI>();
		api.url = url;
		api.onFinish = onFinish;
		return api;
	}

	public void Connection(Action<float> onProgress, Action<AssetBundle, byte[]> onReceive, Action<string> onError)
	{
		StartCoroutine(download(onProgress, onReceive, onError));
	}

	private IEnumerator download(Action<float> onProgress, Action<AssetBundle, byte[]> onReceive, Action<string> onError)
	{
		WWW www = new WWW(url);
		while (!www.isDone) {
			onProgress(www.progress);
			yield return null;
		}
		if (string.IsNullOrEmpty(www.error)) {
			onReceive(www.assetBundle, www.bytes);
		} else {
			onError(url + ": " + www.error);
		}
	}

	/// <summary>
	/// download never calls this; the receiver of the data must call it to reach the callback
	/// stored by CreateConnection.
	/// </summary>
	public void OnFinish(AssetBundle assetbundle, byte[] binaryData)
	{
		if (onFinish != null) {
			onFinish(assetbundle, binaryData);
		}
	}
}
