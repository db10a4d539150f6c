/*
 * Shows a web view over the game with adjustable margins, using one component in the Windows
 * editor and another on every other platform. Awake picks the component, Update runs Init while
 * init is false, and OnDisable clears that flag so the next enable applies margins again. The
 * components sit in static fields, so static LoadURL reaches whichever loader woke last.
 */
using UnityEngine;
using System;

public class WebviewLoader : MonoBehaviour {
	/// <summary>
	/// Static, so a URL set before startup is used by Init in the Windows editor.
	/// </summary>
	public static string Url;

	public int MarginLeft = 0;
	public int MarginRight = 0;
	public int MarginTop = 0;
	public int MarginBottom = 0;
	public bool init = false;

	public GameObject WindowsWebviewObject;
	public GameObject DefaultWebviewObject;

	private static UnityWebView unityWebView;
	private static WebViewObject webViewObject;
	private static Action<string> onReceivedCallback;
	private static Action<string> onPageFinishedCallback;

	private void Awake() {
		switch (Application.platform) {
		case RuntimePlatform.WindowsEditor:
			unityWebView = WindowsWebviewObject.GetComponent<UnityWebView>();
			break;
		default:
			webViewObject = DefaultWebviewObject.GetComponent<WebViewObject>();
			// Messages posted by the page go to WebviewExecutor.ExecuteMsg.
			webViewObject.Init((msg) => {
				WebviewExecutor.ExecuteMsg(msg);
			});
			break;
		}
	}

	private void Update() {
		if (!init) {
			Init();
		}
	}

	private void OnDisable() {
		init = false;
		WindowsWebviewObject.SetActive(false);
		DefaultWebviewObject.SetActive(false);
		if (webViewObject != null) {
			// The view is shut down, set up again with the same handler and kept hidden until Init
			// shows it.
			webViewObject.OnDestroy();
			webViewObject.Init((msg) => {
				WebviewExecutor.ExecuteMsg(msg);
			});
			webViewObject.SetVisibility(false);
		}
	}

	/// <summary>
	/// Only stores the values; they apply at the next Init.
	/// </summary>
	public void SetMargins(int left, int top, int right, int bottom) {
		MarginLeft = left;
		MarginTop = top;
		MarginRight = right;
		MarginBottom = bottom;
	}

	public void Init() {
		switch (Application.platform) {
		case RuntimePlatform.WindowsEditor:
			unityWebView.SetMargins(MarginLeft, MarginTop, MarginRight, MarginBottom);
			unityWebView.Url = Url;
			WindowsWebviewObject.SetActive(true);
			break;
		default:
			webViewObject.SetVisibility(true);
			webViewObject.SetMargins(MarginLeft, MarginTop, MarginRight, MarginBottom);
			DefaultWebviewObject.SetActive(true);
			break;
		}
		init = true;
	}

	public void LoadHistoryUrl() {
		switch (Application.platform) {
		case RuntimePlatform.WindowsEditor:
			unityWebView.ExecuteJS("javascript:history.back();");
			break;
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			webViewObject.EvaluateJS("javascript:history.back();");
			break;
		}
	}

	public static void LoadURL(string url) {
		switch (Application.platform) {
		case RuntimePlatform.WindowsEditor:
			// Before Awake sets a component, the call is ignored and Url is left unchanged.
			if (unityWebView != null) {
				Url = url;
				unityWebView.Url = Url;
				unityWebView.LoadURL(Url);
			}
			break;
		default:
			if (webViewObject != null) {
				Url = url;
				webViewObject.LoadURL(Url);
			}
			break;
		}
	}

	private static void AddEventListener() {
		switch (Application.platform) {
		case RuntimePlatform.WindowsEditor:
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			// Injects script that, once the page loads, defines window.Unity.call, which passes a
			// message by briefly adding an iframe whose source is unity: plus the message.
			webViewObject.EvaluateJS(
				"window.addEventListener('load', function() {"
				+ "	window.Unity = {"
				+ "		call:function(msg) {"
				+ "			var iframe = document.createElement('IFRAME');"
				+ "			iframe.setAttribute('src', 'unity:' + msg);"
				+ "			document.documentElement.appendChild(iframe);"
				+ "			iframe.parentNode.removeChild(iframe);"
				+ "			iframe = null;"
				+ "		}"
				+ "	}}, false);");
			break;
		}
	}
}
