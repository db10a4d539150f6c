/*
 * CreateConnection puts a TextureAPI on a new GameObject and stores the URL and the caller's
 * callbacks. Connection then starts a coroutine that downloads with WWW and reports progress every
 * frame. On success, the texture and raw bytes go to the onReceive it was given, and OnFinish
 * later wraps them with the URL for the stored onFinish.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads one texture; APIManager runs it (Connection) and destroys its object when done.
/// </summary>
public class TextureAPI : MonoBehaviour
{
	private string url;
	private Action<string> onError;
	private Action<TextureDataRes, string> onFinish;

	public static TextureAPI CreateConnection(string url, Action<string> onError, Action<TextureDataRes, string> onFinish)
	{
		TextureAPI api = new GameObject("TextureAPI").AddComponent<TextureAPI>();
		api.url = url;
		api.onError = onError;
		api.onFinish = onFinish;
		return api;
	}

	public void Connection(Action<float> onProgress, Action<Texture2D, byte[]> onReceive, Action<string> onError)
	{
		// Each call starts a separate download. Destroying this object stops the coroutine, so the
		// object must stay alive until the download ends.
		StartCoroutine(download(onProgress, onReceive, onError));
	}

	private IEnumerator download(Action<float> onProgress, Action<Texture2D, byte[]> onReceive, Action<string> onError)
	{
		WWW www = new WWW(url);
		while (!www.isDone) {
			onProgress(www.progress);
			yield return null;
		}
		// A null or empty error means success, and the error callbacks are then skipped.
		if (string.IsNullOrEmpty(www.error)) {
			onReceive(www.texture, www.bytes);
			yield break;
		}
		// On failure both callbacks run. The stored one gets the bare error, and the passed one
		// gets the URL, then ": ", then the error.
		if (this.onError != null) {
			this.onError(www.error);
		}
		onError(url + ": " + www.error);
	}

	public void OnFinish(Texture2D texture, byte[] binaryData)
	{
		if (onFinish != null) {
			onFinish(new TextureDataRes { texture = texture, binaryData = binaryData }, url);
		}
	}
}
