/*
 * Bridges Unity scripts to the Android activity. Static methods call named Java methods on the
 * current activity. The names of the private callback methods are handed to the activity at init,
 * and those methods take string results and forward them by SendMessage to the UIController,
 * PurchaseController or TwitterController set on the instance. InitPlugin must run first, since it
 * stores the activity that every other call uses. Static fields carry state between calls: the
 * last login status that retryLogin reads, and the flags the Twitter coroutines wait on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using NativePlugin;

namespace NativePlugin
{
	public class NativeInterfacePlugin : MonoBehaviour
	{
		// default connectionpath
		private static readonly string		AppId						= "test";
		/// <summary>
		/// Sent to initPlugin along with the callback names. Those names are plain strings, so
		/// renaming a callback method without its string breaks the match, and the compiler will
		/// not notice.
		/// </summary>
		private static readonly string 		GameObjectName				= "NativePlugin";

		// Twitter APIKey
		private static readonly string 		ConsumerKey					= "YOUR_CONSUMER_KEY";
		private static readonly string 		ConsumerSecret				= "YOUR_CONSUMER_SECRET";
		private static readonly string 		AccessTokenKey				= "YOUR_ACCESS_TOKEN_KEY";
		private static readonly string 		AccessTokenSecret			= "YOUR_ACCESS_TOKEN_SECRET";
		
		// Crypt Key
		private static readonly string		CryptKey					= "YOUR_CRYPT_KEY";
		
		// LTV ID
		private static readonly string 		LtvIdIos					= "YOUR_LTV_ID_IOS";		// iOS LTV
		private static readonly string 		LtvIdAndroid				= "YOUR_LTV_ID_ANDROID";		// Android LTV
		
		// Android
		private static readonly string 		AndroidPackageName			= "jp.co.daldatra.crosssummoner";
		// Android_Login_Error_Callback
		private static readonly string		AndroidLoginErrorCallback	= "androidLoginErrorCallback";
		// Android_Login_Success_Callback
		private static readonly string		AndroidLoginSuccessCallback	= "androidLoginSuccessCallback";
		public GameObject UIController;
		/// <summary>
		/// Last login result: -1 before any callback, 0 after success, otherwise the code parsed
		/// from the error callback. retryAndroidLogin picks its retry step from it.
		/// </summary>
		private static int androidLoginStatus = -1;

		// Android_Login_Info_Error_Callback
		private static readonly string		AndroidLoginInfoErrorCallback	= "androidLoginInfoErrorCallback";
		// Android_Login_Info_Success_Callback
		private static readonly string		AndroidLoginInfoSuccessCallback	= "androidLoginInfoSuccessCallback";
		private static int androidLoginInfoStatus = -1;

		// Android_Purchase_ProductList_Error_Callback
		private static readonly string		AndroidPurchaseProductListErrorCallback	= "androidPurchaseProductListErrorCallback";
		// Android_Purchase_ProductList_Success_Callback
		private static readonly string		AndroidPurchaseProductListSuccessCallback	= "androidPurchaseProductListSuccessCallback";
		// Android_Purchase_Error_Callback
		private static readonly string		AndroidPurchaseErrorCallback	= "androidPurchaseErrorCallback";
		// Android_Purchase_Success_Callback
		private static readonly string		AndroidPurchaseSuccessCallback	= "androidPurchaseSuccessCallback";
		// Android_Purchase_Consume_Error_Callback
		private static readonly string		AndroidPurchaseConsumeErrorCallback	= "androidPurchaseConsumeErrorCallback";
		// Android_Purchase_Consume_Success_Callback
		private static readonly string		AndroidPurchaseConsumeSuccessCallback	= "androidPurchaseConsumeSuccessCallback";
		public GameObject PurchaseController;
		private static int androidPurchaseStatus = -1;
		
		// Android_Twitter_Auth_Success_Callback
		private static readonly string		AndroidTwitterAuthSuccessCallback	= "androidTwitterAuthSuccessCallback";
		// Android_Twitter_Auth_Error_Callback
		private static readonly string		AndroidTwitterAuthErrorCallback	= "androidTwitterAuthErrorCallback";
		// Android_Tweet_Success_Callback
		private static readonly string		AndroidTweetSuccessCallback	= "androidTweetSuccessCallback";
		// Android_Tweet_Error_Callback
		private static readonly string		AndroidTweetErrorCallback	= "androidTweetErrorCallback";
		// Android_Tweet_With_Img_Success_Callback
		private static readonly string		AndroidTweetWithImgSuccessCallback	= "androidTweetWithImgSuccessCallback";
		// Android_Tweet_With_Img_Error_Callback
		private static readonly string		AndroidTweetWithImgErrorCallback	= "androidTweetWithImgErrorCallback";
		// Android_Twitter_Consumer_Key
		private static readonly string		AndroidTwitterConsumerKey	= "YOUR_TWITTER_CONSUMER_KEY";
		// Android_Twitter_Consumer_Secret
		private static readonly string		AndroidTwitterConsumerSecret	= "YOUR_TWITTER_CONSUMER_SECRET";	
		public GameObject TwitterController;
		/// <summary>
		/// Set by SetApplicationHost. InitPlugin passes whatever it holds, which is null if
		/// SetApplicationHost was never called.
		/// </summary>
		private static string ApplicationHost;

		// Android LINE 送信完了コールバック
		private static readonly string	AndroidLINESendMessageSuccessCallback	= "androidLINESendMessageSuccessCallback";
		// Android LINE 送信エラーコールバック
		private static readonly string	AndroidLINESendMessageErrorCallback	= "androidLINESendMessageErrorCallback";

		/// <summary>
		/// Both stay null until InitPlugin runs, and every static call that uses cActivity depends
		/// on that.
		/// </summary>
		private static AndroidJavaClass cUnityPlayer;	// Androidのパッケージからクラスを引用する
		private static AndroidJavaObject cActivity;	// ActivityのActivityを実行する
		
		/// <summary>
		/// Shared by both tweet coroutines. isLogin caches a successful authentication so later
		/// tweets skip twitterAuth. login_end and login_success are reset by each coroutine and set
		/// by the auth callbacks it waits on.
		/// </summary>
		private static bool twitter_isLogin = false;
		private static bool twitter_login_end = false;
		private static bool twitter_login_success = false;

		// Use this for initialization
		void Start ()
		{

		}

		/*** application_host 取得 ***/
		public static void SetApplicationHost(string applicationhost)
		{
			ApplicationHost = applicationhost;
		}

		/// <summary>
		/// Gets the UnityPlayer class and its currentActivity, then registers four groups of
		/// callback names on the activity: login, purchase, Twitter (with its consumer key and
		/// secret) and LINE. Each call builds new references, so running it again replaces the
		/// stored ones.
		/// </summary>
		public static void InitPlugin()
		 {
			bool isAvailable = true;

			isAvailable = false;
				// Unity→JavaClass
				cUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");	// UnityPlayerクラスを引用する

				// JavaClass→Unity
				cActivity = cUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");	// UnityPlayerからcURrentActivityを引用する。
			
				cActivity.Call("initPlugin",			// →MainActivityのUnityCall
						    isAvailable ,
						    AppId,
						    ApplicationHost,
						    AndroidPackageName,
						    GameObjectName,
						    AndroidLoginSuccessCallback,
						    AndroidLoginErrorCallback);
			
				cActivity.Call("initPurchase",			// →MainActivityのUnityCall
			               		AndroidPurchaseProductListSuccessCallback,
			                    AndroidPurchaseProductListErrorCallback,
			                    AndroidPurchaseSuccessCallback,
			                    AndroidPurchaseErrorCallback,
			                    AndroidPurchaseConsumeSuccessCallback,
			                    AndroidPurchaseConsumeErrorCallback);

				cActivity.Call("initTwitterPlugin",// →MainActivityのUnityCall
							   AndroidTwitterAuthSuccessCallback,
							   AndroidTwitterAuthErrorCallback,
							   AndroidTweetSuccessCallback,
							   AndroidTweetErrorCallback,
							   AndroidTweetWithImgSuccessCallback,
							   AndroidTweetWithImgErrorCallback,
							   AndroidTwitterConsumerKey,
							   AndroidTwitterConsumerSecret);

				cActivity.Call ("initLINEPlugin", // →MainActivityのUnityCall
			                AndroidLINESendMessageSuccessCallback,
			                AndroidLINESendMessageErrorCallback);
		 }
		
		/// <summary>
		/// Runs InitPlugin on every call, so login needs no separate init step, then asks the
		/// activity to startLogin.
		/// </summary>
		public static void LoginAndRegister()
		{
			InitPlugin();
			LoginForAndroid();
		}

		private static void LoginForAndroid()
		{
			// A JNI local frame with room for 100 references wraps the call. Popping it with
			// IntPtr.Zero frees the local references made inside and returns none.
			AndroidJNI.PushLocalFrame(100);
			cActivity.Call("startLogin");

			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		
		public static void retryLogin()
		{
			retryAndroidLogin();
		}
		
		private static void retryAndroidLogin()
		{
			// Picks the retry step from the last error code. For example, an error callback of 4
			// stored 4, so register is called. Codes 2 and 3 both repeat uuidRequest, and -1 or 0
			// restart the whole login.
			switch (NativeInterfacePlugin.androidLoginStatus)
			{
				case 1 :		// Failed uuid-check
					cActivity.Call("uuidInit");
					break;
				case 2:			// Failed uuid-request
					cActivity.Call("uuidRequest");
					break;
				case 3:			// Mismatch
					cActivity.Call("uuidRequest");
					break;
				case 4:			// Failed login
					cActivity.Call("register");
					break;
				default :
					cActivity.Call("startLogin");
					break;
			}
		}
		
		// Purchase get Product List
		public static void getProductList()
		{
			getPurchaseProductListForAndroid();
		}
		
		// Purchase Request for product
		public static void requestPurchase(string productid)
		{
			purchaseForAndroid(productid);
		}
		
		// Purchase Request for Consume Product
		public static void requestConsumeProduct()
		{
			consumeProductForAndroid();
		}
			
	#region LOGIN

		// Login Error Callback
		private void androidLoginErrorCallback(string callbackStatus)
		{
			// int.Parse throws on a non-numeric status. The code is stored before the UI is told,
			// so a Retry pressed afterwards already sees it.
			var status = int.Parse(callbackStatus);
			NativeInterfacePlugin.androidLoginStatus = status;
			
			if(this.UIController != null){
				// Forwards the raw status string, not the parsed number.
				this.UIController.SendMessage ("getLoginErrorResult", callbackStatus);
			}
		}
		
		// Login Sucess Callback
		private void androidLoginSuccessCallback(string result)
		{
			// Resets the status so a later retryLogin restarts with startLogin.
			NativeInterfacePlugin.androidLoginStatus = 0;

			if(this.UIController != null){
				// Passes the native result on unchanged; HUD_LoginRegisterButton shows it in its
				// scroll area.
				this.UIController.SendMessage ("getLoginResult", result);
			}
		}

		// Logininfo Error Callback
		private void androidLoginInfoErrorCallback(string callbackStatus)
		{
			var status = int.Parse(callbackStatus);
			NativeInterfacePlugin.androidLoginInfoStatus = status;
			
			if(this.UIController != null){
				this.UIController.SendMessage ("LoginInfo Failed", "Unknown Error");
				// Sends retry to the UI object, which in HUD_LoginRegisterButton opens the retry
				// dialog.
				this.UIController.SendMessage ("retry");
			}
		}
		
		// Logininfo Sucess Callback
		private void androidLoginInfoSuccessCallback(string callbackResult)
		{
			NativeInterfacePlugin.androidLoginInfoStatus = 0;
			
			if(this.UIController != null){
				this.UIController.SendMessage ("getLoginInfoResult", callbackResult);
			}
		}
			
	#endregion
		
	#region PURCHASE GET PRODUCTLIST
		// --------------- Get product List--------------
		// Android Get product List
		public static void getPurchaseProductListForAndroid()
		{
			// Uses the same local-frame wrap as LoginForAndroid. The list arrives later through
			// one of the two callbacks below.
			AndroidJNI.PushLocalFrame(100);
			
			cActivity.Call ("getProductList");						// →MainActivityのUnityCall
			
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		
		private void androidPurchaseProductListErrorCallback(string result)
		{
			// If PurchaseController is not set, the result is dropped; the same holds for each
			// purchase callback.
			if(this.PurchaseController != null){
				this.PurchaseController.SendMessage ("responseProductListResultError", result);
			}
		}
		
		private void androidPurchaseProductListSuccessCallback(string productlist)
		{
			NativeInterfacePlugin.androidPurchaseStatus = 0;
			
			if(this.PurchaseController != null){
				this.PurchaseController.SendMessage ("responseProductListResultSuccess", productlist);
			}
		}
			
	#endregion
		
	#region PURCHASE REQUEST
		public static void purchaseForAndroid(string productid)
		{
			AndroidJNI.PushLocalFrame(100);
			
			cActivity.Call ("googlePurchase", 
		                productid
					    );
			
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		
		private void androidPurchaseErrorCallback(string result)
		{
			if(this.PurchaseController != null){
				this.PurchaseController.SendMessage ("responsePurchaseResultError", result);
			}
		}
		
		private void androidPurchaseSuccessCallback(string result)
		{
			NativeInterfacePlugin.androidPurchaseStatus = 0;
			
			if(this.PurchaseController != null){
				// Appends a comma and the Android LTV id to the native result, so a result of abc
				// reaches PurchaseController as abc, followed by that id.
				this.PurchaseController.SendMessage ("responsePurchaseResultSuccess", result + ","+NativeInterfacePlugin.LtvIdAndroid);
			}
		}
	#endregion
		
	#region CONSUME PRODUCT
		public static void consumeProductForAndroid()
		{
			AndroidJNI.PushLocalFrame(100);
			
			cActivity.Call ("consumeProduct"
					    );
			
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}
		
		private void androidPurchaseConsumeErrorCallback(string result)
		{
			if(this.PurchaseController != null){
				this.PurchaseController.SendMessage ("responseConsumeProductResultError", result);
			}
		}
		
		private void androidPurchaseConsumeSuccessCallback(string result)
		{
			if(this.PurchaseController != null){
				this.PurchaseController.SendMessage ("responseConsumeProductResultSuccess", result);
			}
		}
	#endregion
		
		public static void initPurchaseForAndroid(string product_id)
		{
			AndroidJNI.PushLocalFrame(100);
			
			cActivity.Call ("googlepurchase", 
		                "30",
				        "YOUR_PURCHASE_KEY"
				        );
			
			AndroidJNI.PopLocalFrame(IntPtr.Zero);
		}

		// ---------------- Twitter -----------------
	#region TWITTER
		// androidTwitterUpdateStatus
		public static void twitterUpdateStatus(string message)
		{
			// Static methods cannot start coroutines, so the first NativeInterfacePlugin found in
			// the scene hosts it. With none present, plugin is null and the call throws.
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.StartCoroutine(tweetForAndroid(message));
		}

		// androidTwitterUpdateStatusWithImage
		public static void twitterUpdateStatusWithImage(string message, byte[] image, long imgsize)
		{
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.StartCoroutine(
				tweetWithImgForAndroid(
				message, image, imgsize));
		}
		
		// ---------------- Android -----------------
		public static IEnumerator tweetForAndroid(string message)
		{
			// The flags are reset before authenticating, so a result left over from an earlier
			// tweet cannot end the wait.
			twitter_login_end = false;
			twitter_login_success = false;
			if(!twitter_isLogin){
				cActivity.Call ("twitterAuth");
				
				// WaitForSeconds(0) yields about one frame, so this polls each frame until an auth
				// callback sets login_end.
				while(twitter_login_end == false){
					yield return new WaitForSeconds (0.0f);
				}
				
				if(twitter_login_success==false){
					// ツイッターログイン失敗
					NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
					// TwitterController must be set, or this line throws when login fails.
					plugin.TwitterController.SendMessage ("tweetErrorCallback", "Login Error");
					yield break;
				}
				// Remembered for later tweets, which then post without calling twitterAuth.
				twitter_isLogin = true;
			}
			
			cActivity.Call ("twitterUpdateStatus",
			                message
			                );
		}
		
		// ドロイド ツイッター(IMG) メソッドを追加
		public static IEnumerator tweetWithImgForAndroid(string message, byte[] image, long imgsize)
		{
			twitter_login_end = false;
			twitter_login_success = false;
			// Same authentication wait as tweetForAndroid, but a failure is reported as
			// tweetWithImgErrorCallback.
			if(!twitter_isLogin){
				cActivity.Call ("twitterAuth");
				
				while(twitter_login_end == false){
					yield return new WaitForSeconds (0.0f);
				}
				
				if(twitter_login_success==false){
					// ツイッターログイン失敗
					NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
					plugin.TwitterController.SendMessage ("tweetWithImgErrorCallback", "Login Error");
					yield break;
				}
				twitter_isLogin = true;
			}

			cActivity.Call ("twitterUpdateStatusWithImage", 
			                message,
			                image
			                );
		}
		
		// Android ツイッター 認証成功
		private void androidTwitterAuthSuccessCallback(string result)
		{
			// Ends the wait in a pending tweet coroutine with success.
			twitter_login_end = true;
			twitter_login_success = true;
		}
		
		// Android ツイッター 認証失敗
		private void androidTwitterAuthErrorCallback(string result)
		{
			// Ends the wait with failure, so the coroutine reports Login Error.
			twitter_login_end = true;
			twitter_login_success = false;
		}
		
		// Android ツイート成功
		private void androidTweetSuccessCallback(string result)
		{
			// Forwards the native tweet result to TwitterController under the matching name.
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.TwitterController.SendMessage ("tweetSuccessCallback", result);
		}
		
		// Android ツイート失敗
		private void androidTweetErrorCallback(string result)
		{
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.TwitterController.SendMessage ("tweetErrorCallback", result);
		}
		
		// Android ツイッター(IMG) 成功
		private void androidTweetWithImgSuccessCallback(string result)
		{
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.TwitterController.SendMessage ("tweetWithImgSuccessCallback", result);
		}
		
		// Android ツイッター(IMG) 失敗
		private void androidTweetWithImgErrorCallback(string result)
		{
			NativeInterfacePlugin plugin = UnityEngine.Object.FindObjectOfType(typeof(NativeInterfacePlugin)) as NativeInterfacePlugin;
			plugin.TwitterController.SendMessage ("tweetWithImgErrorCallback", result);
		}
	#endregion
		

		/////// LINE PLUGIN ///////
	#region LINE
		// LINE 送る送る
		public static void lineSendMessageSend(string message){
			// Passes the string unchanged. LINE_Demo sends an already URL-escaped linepaste URL
			// here.
			cActivity.Call ("sendLINE",
			                message
			                );
		}
		
		// Android LINE 送信成功
		private void androidLINESendMessageSuccessCallback(string result)
		{
		}
		
		// Android LINE 送信エラー
		private void androidLINESendMessageErrorCallback(string result)
		{
		}
	#endregion
/// ///////// UTILS ////////////
	#region UTILS
		// ---------------- utils -----------------------

		public static int GetVersion(){
			// Takes the major number of the Android release string: 4.4.2 gives 4, and 10 gives
			// 10. A release that does not start with digits makes int.Parse throw. Does not need
			// InitPlugin.
			String finalVersion = new AndroidJavaClass ("android.os.Build$VERSION").GetStatic<string> ("RELEASE");
			int topVersionNum = int.Parse (finalVersion.Split (new char[]{'.'})[0]);
			return topVersionNum;
		}
		
		
		public static string GetBuildTime()
		{
			// Needs InitPlugin to have run, since cActivity is used directly.
			string buildTime = cActivity.Call<string> ("getBuildTime");
			return buildTime;
		}
		
		public static void androidSetClipBoard(string stringText)
		{
			// Read before the lambda, on the calling thread. The lambda runs later on the Android
			// UI thread via runOnUiThread.
			int topVersionNum = GetVersion ();
			
			cActivity.Call ("runOnUiThread", new AndroidJavaRunnable (() => {
				AndroidJavaObject getSystemService = cActivity.Call<AndroidJavaObject> ("getSystemService", "clipboard");
				// Below release 3 the clipboard takes plain text through setText. Otherwise a
				// ClipData labelled Clip is built with newPlainText and set as the primary clip.
				if (topVersionNum < 3) {
					getSystemService.Call ("setText", stringText);
				} else {
					AndroidJavaClass clipDataClass = new AndroidJavaClass ("android.content.ClipData");
					AndroidJavaObject clipData = clipDataClass.CallStatic<AndroidJavaObject> ("newPlainText", "Clip", stringText);
					getSystemService.Call ("setPrimaryClip", clipData);
				}
				// Releases the Java reference to the clipboard service held by this wrapper.
				getSystemService.Dispose ();
			}));
		}

		// copy to clipboard
		public static void SetClipBoard(string stringText)
		{
			androidSetClipBoard(stringText);
		}
		
		// remove LocalNotification
		public static void RemoveLocalNotification(string notificationid)
		{
			// The id is passed unchanged to the activity; SetLocalNotification does the same with
			// its string.
			cActivity.Call ("removeLocalNotification", notificationid);
		}
		
		// Set LocalNotification
		public static void SetLocalNotification(string notification)
		{
			cActivity.Call ("setLocalNotification", notification);
		}
		
		// RemoteNotification設定
		public static void SetRemoteNotificationSetting(bool notificationsetting)
		{
			cActivity.Call ("setRemoteNotificationSetting", notificationsetting);
		}
		
		public static bool IsOtherAudioPlaying()
		{
			bool play = false;
			return play;
		}
	#endregion
	}
}
