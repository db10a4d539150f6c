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
		// Billing answers unpaid; only a test's own call sets this to let a purchase through.
		public static bool BillingPaid;

		string callbackObject = "NativePlugin";
		string loginSuccess, loginError;
		string productListSuccess, productListError, purchaseSuccess, purchaseError, consumeSuccess, consumeError;
		string twitterAuthSuccess, twitterAuthError, tweetSuccess, tweetError, tweetImgSuccess, tweetImgError;
		string lineSuccess, lineError;
		string applicationHost;
		int lastOrderId;
		readonly List<string> unconsumed = new List<string>();
		public readonly Dictionary<string, string> LocalNotifications = new Dictionary<string, string>();
		public bool RemoteNotification = true;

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
			applicationHost = host;
			callbackObject = gameObjectName;
			loginSuccess = successCallback;
			loginError = errorCallback;
		}

		public void initPurchase(string listSuccess, string listError, string buySuccess, string buyError, string useSuccess, string useError)
		{
			productListSuccess = listSuccess; productListError = listError;
			purchaseSuccess = buySuccess; purchaseError = buyError;
			consumeSuccess = useSuccess; consumeError = useError;
		}

		public void initTwitterPlugin(string authSuccess, string authError, string success, string error, string imgSuccess, string imgError, string consumerKey, string consumerSecret)
		{
			twitterAuthSuccess = authSuccess; twitterAuthError = authError;
			tweetSuccess = success; tweetError = error;
			tweetImgSuccess = imgSuccess; tweetImgError = imgError;
		}

		public void initLINEPlugin(string success, string error)
		{
			lineSuccess = success; lineError = error;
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

		public void googlePurchase(string productId)
		{
			if (!BillingPaid)
			{
				Send(purchaseError, "purchase cancelled");
				return;
			}
			unconsumed.Add(productId);
			Send(purchaseSuccess, productId + ",,," + (++lastOrderId));
		}

		public void consumeProduct()
		{
			if (unconsumed.Count == 0)
			{
				Send(consumeError, "no purchase to consume");
				return;
			}
			string productId = unconsumed[0];
			unconsumed.RemoveAt(0);
			Send(consumeSuccess, productId);
		}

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

		public void setRemoteNotificationSetting(bool enabled)
		{
			RemoteNotification = enabled;
		}
	}

	// android.content.ClipboardManager: the device clipboard is the engine's system copy buffer.
	public class ClipboardManager
	{
		public void setText(string text) { GUIUtility.systemCopyBuffer = text; }
		public void setPrimaryClip(ClipData clip) { GUIUtility.systemCopyBuffer = clip.Text; }
	}

	[JavaStandIn("android.content.ClipData")]
	public class ClipData
	{
		public string Label, Text;

		public static ClipData newPlainText(string label, string text)
		{
			return new ClipData { Label = label, Text = text };
		}
	}
}
