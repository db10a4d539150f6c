// Stand-in for the game's Android Java side (com.unity3d.player.UnityPlayer's current activity): a device with sign-in, billing, sharing and notifications.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidStandIn
{
	[JavaStandIn("com.unity3d.player.UnityPlayer")]
	public class UnityPlayer
	{
		public static readonly MainActivity currentActivity = new MainActivity();
	}

	public class MainActivity
	{
		string callbackObject = "NativePlugin";
		string loginSuccess;
		string productListSuccess, purchaseError, consumeError;
		string twitterAuthError, tweetError, tweetImgError, lineError;
		public readonly Dictionary<string, string> LocalNotifications = new Dictionary<string, string>();

		// Answers on the next frame, as UnitySendMessage does.
		void Send(string method, string message)
		{
			string target = callbackObject;
			EngineLoop.Post(() =>
			{
				GameObject go = GameObject.Find(target);
				if (go != null) go.SendMessage(method, message);
			});
		}

		public void initPlugin(bool isAvailable, string appId, string host, string packageName, string gameObjectName, string successCallback, string errorCallback)
		{
			callbackObject = gameObjectName;
			loginSuccess = successCallback;
		}

		public void initPurchase(string listSuccess, string listError, string buySuccess, string buyError, string useSuccess, string useError)
		{
			productListSuccess = listSuccess; purchaseError = buyError; consumeError = useError;
		}

		public void initTwitterPlugin(string authSuccess, string authError, string success, string error, string imgSuccess, string imgError, string consumerKey, string consumerSecret)
		{
			twitterAuthError = authError; tweetError = error; tweetImgError = imgError;
		}

		public void initLINEPlugin(string success, string error)
		{
			lineError = error;
		}

		// Sign-in: the device id is made once and kept, and every login step succeeds with it.
		public void startLogin()
		{
			string uuid = PlayerPrefs.GetString("device_uuid", "");
			if (uuid == "")
			{
				uuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("device_uuid", uuid);
				PlayerPrefs.Save();
			}
			Send(loginSuccess, uuid);
		}

		public void uuidInit() { startLogin(); }
		public void uuidRequest() { startLogin(); }
		public void register() { startLogin(); }

		// No store products are served here: the list is empty.
		public void getProductList()
		{
			Send(productListSuccess, "");
		}

		// Billing answers unpaid: a purchase is cancelled, so nothing is left to consume.
		public void googlePurchase(string productId) { Send(purchaseError, "purchase cancelled"); }
		public void consumeProduct() { Send(consumeError, "no purchase to consume"); }

		// No Twitter or LINE account is on this device: sharing answers with the error callbacks.
		public void twitterAuth() { Send(twitterAuthError, "no twitter account"); }
		public void twitterUpdateStatus(string message) { Send(tweetError, "no twitter account"); }
		public void twitterUpdateStatusWithImage(string message, byte[] image) { Send(tweetImgError, "no twitter account"); }
		public void sendLINE(string message) { Send(lineError, "LINE is not installed"); }

		public string getBuildTime()
		{
			return File.GetLastWriteTime(typeof(MainActivity).Assembly.Location).ToString("yyyy/MM/dd HH:mm:ss");
		}

		public void runOnUiThread(AndroidJavaRunnable runnable)
		{
			runnable();
		}

		public object getSystemService(string name)
		{
			return name == "clipboard" ? new ClipboardManager() : null;
		}

		// The notification's JSON holds a "notifications" list whose entries carry an "id".
		public void setLocalNotification(string json)
		{
			var root = Facebook.MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			var list = root == null ? null : root["notifications"] as List<object>;
			if (list == null) return;
			foreach (object o in list)
			{
				var n = o as Dictionary<string, object>;
				if (n != null && n.ContainsKey("id")) LocalNotifications[n["id"].ToString()] = Facebook.MiniJSON.Json.Serialize(n);
			}
		}

		public void removeLocalNotification(string id)
		{
			LocalNotifications.Remove(id);
		}

		public void setRemoteNotificationSetting(bool enabled) { }
	}

	// android.content.ClipboardManager: the device clipboard is the engine's system copy buffer.
	public class ClipboardManager
	{
		public void setText(string text) { GUIUtility.systemCopyBuffer = text; }
		public void setPrimaryClip(ClipData clip) { GUIUtility.systemCopyBuffer = clip.Text; }
	}

	// android.os.Build.VERSION: the device's Android release.
	[JavaStandIn("android.os.Build$VERSION")]
	public class BuildVersion
	{
		public static readonly string RELEASE = "4.4.2";
	}

	[JavaStandIn("android.content.ClipData")]
	public class ClipData
	{
		public string Text;

		public static ClipData newPlainText(string label, string text)
		{
			return new ClipData { Text = text };
		}
	}
}
