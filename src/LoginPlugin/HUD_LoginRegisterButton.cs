/*
 * Runs a native login screen. The button calls NativeInterfacePlugin.LoginAndRegister and starts a
 * one-second dot animation; the plugin's callbacks then reach getLoginResult or
 * getLoginErrorResult by SendMessage. Success shows the returned text and a Quit dialog. An error
 * opens a Retry dialog whose button appears after a two-second countdown and calls retryLogin.
 * OnGUI redraws everything each frame from the shared fields.
 */
using UnityEngine;
using NativePlugin;
using LoginPlugin;

namespace LoginPlugin
{
	public class HUD_LoginRegisterButton : MonoBehaviour 
	{
		string labelTextBeforeClick ="Click to login";
		string labelTextAfterClick ="Trying to login";
		string buttonTextBeforeClick ="Native login/register";
		string buttonTextAfterClick ="Return";
		string labelTextLoginResult;
		string buttonText;
		bool loginComplete = false;
		bool loginRegisterButtonPushed = false;

		string labelTextOS ="OS: ";
		string labelTextConnection="Connection Status: ";
		string labelTextUuid="UUID Status: ";
		string labelTextLogin="Login Status: ";

		private	Vector2 scrollPosition = Vector2.zero;

		private Rect windowRect = new Rect(20, 20, 240, 100);
		private bool showDialog    = false;
		private string loginCompleteWindowTitle = "Login Complete";
		private string loginCompleteWindowButton = "Quit";
		private string loginErrorWindowTitle = "Login Error";
		private string loginErrorWindowButton = "Retry";
		private bool mustShowButton = false;
		/// <summary>
		/// Ticks left before the Retry button appears. retry sets it to 2, and Countdown stops only
		/// when the decrement hits exactly 0, so it must start positive.
		/// </summary>
		private int seconds;

		// Use this for initialization
		void Start () 
		{
			this.labelTextLoginResult = labelTextBeforeClick;
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				this.labelTextOS += "iOS";
			} else if (Application.platform == RuntimePlatform.Android) {
				this.labelTextOS += "Android";
			} else {
				this.labelTextOS += "Unknow";
			}
		}

		private Rect centerRectangle(Rect someRect) {
			someRect.x = (Screen.width - someRect.width)/2;
			someRect.y = (Screen.height - someRect.height)/2;
			return someRect;
		}

		void OnGUI ()
		{
			// The viewport is 450 by 750 but the content is 1800 by 17600, so long login results
			// scroll. Disabling GUI around the TextArea keeps it read-only.
			this.scrollPosition = GUI.BeginScrollView(new Rect(10, 100, 450, 750),
			                                          this.scrollPosition, new Rect(0, 0, 1800, 17600));
			GUI.enabled = false;
			GUI.TextArea(new Rect(0, 0, 1800, 17600),
			             this.labelTextLoginResult);
			GUI.enabled = true;
			GUI.EndScrollView();

			GUI.Label (new Rect(250, 10, 200, 20), this.labelTextOS);
			GUI.Label (new Rect(250, 30, 200, 20), this.labelTextConnection);
			GUI.Label (new Rect(250, 50, 200, 20), this.labelTextUuid); 
			GUI.Label (new Rect(250, 70, 200, 30), this.labelTextLogin);

			if (loginRegisterButtonPushed) {
				GUI.enabled = false;
			}
			
			if (loginComplete) {
				buttonText = buttonTextAfterClick;
			} else {
				buttonText = buttonTextBeforeClick;
			}
			

			if (GUI.Button (new Rect(10, 10, 200,50),this.buttonText)) 
			{
				this.labelTextLoginResult = labelTextAfterClick;
				loginRegisterButtonPushed = true;
				// Starts the dot animation; it runs until getLoginResult or retry cancels it.
				InvokeRepeating("displayWaitingLabel",1.0F,1.0F);
				Debug.Log("UNITY this.name "+ this.name);
				NativeInterfacePlugin.LoginAndRegister();
				
				
			}
			GUI.enabled = true;
			if (showDialog) {
				string popUpTitle;
				if(loginComplete){
					popUpTitle = loginCompleteWindowTitle;
				}else {
					popUpTitle = loginErrorWindowTitle;
				}
				// The rectangle is recentered every frame, so the window stays in the middle.
				// FocusWindow keeps window 0 in front of the other controls.
				this.windowRect = GUILayout.Window(0, centerRectangle(this.windowRect),  
				                                   new GUI.WindowFunction(this.ShowPopUp),  
				                                   popUpTitle); 
				GUI.FocusWindow(0);
			}
		}

		void displayWaitingLabel(){
			this.labelTextLoginResult = (this.labelTextLoginResult + ".");
			// Trying to login is 15 characters, so five ticks reach 20 and reset it; zero to four
			// dots show in turn.
			if(this.labelTextLoginResult.Length >= 20){
				this.labelTextLoginResult = labelTextAfterClick;
			}
		}

		private void ShowPopUp(int windowID)  
		{ 
			string buttonText;
			if(loginComplete){ 
				buttonText = loginCompleteWindowButton;
			} else { 
				buttonText = loginErrorWindowButton;
			}
			GUILayout.BeginVertical(); 
			GUILayout.FlexibleSpace(); 
			// Because of the short-circuit, the button is not drawn until mustShowButton is set:
			// at once on success, or by Countdown after an error. A Retry click closes the dialog
			// and restarts the dots before calling retryLogin.
			if (mustShowButton && GUILayout.Button(buttonText)) {
				Debug.Log("Got a click");
				this.showDialog = false;
				if(!loginComplete){
					this.labelTextLoginResult = labelTextAfterClick;
					InvokeRepeating("displayWaitingLabel",1.0F,1.0F);
					NativeInterfacePlugin.retryLogin();
				}
			}
			GUILayout.FlexibleSpace(); 
			GUILayout.EndVertical();  
		} 

		void Countdown()
	    {
		        // With seconds at 2, the first tick leaves 1 and the second reaches 0, so the
		        // button shows about two seconds after retry.
		        if (--this.seconds == 0) {
		            CancelInvoke("Countdown");
					this.mustShowButton = true;
		      }
	    }

		public void retry()
		{
			// Stops the dots and opens the error dialog with its button hidden. Also reached by
			// the plugin's SendMessage("retry") after a login-info error.
			CancelInvoke("displayWaitingLabel");
			this.labelTextLoginResult = string.Empty;
			this.loginComplete = false;
			this.mustShowButton = false;
			this.seconds = 2;
			InvokeRepeating("Countdown",1.0F,1.0F);
			this.showDialog = true;
		}

		// NativeInterfacePlugin answers its UIController by these names: a sign-in error opens the retry dialog.
		public void getLoginErrorResult(string status) { retry(); }

		public void getLoginResult(string loginStatus)
		{
			Debug.Log("UNITY Login size  "+loginStatus.Length);
			this.labelTextLoginResult = loginStatus;
			// Stops the dots after the label is overwritten; otherwise the next tick would append
			// a dot to the result text.
			CancelInvoke("displayWaitingLabel");
			this.labelTextLogin = "Login Status: OK";
			this.loginComplete = true;
			this.mustShowButton = true;
			this.showDialog = true;
		}


		public void setLabelTextConnection(string label)
		{
			this.labelTextConnection = label;
		}

		public void setLabelTextUuid(string label)
		{
			this.labelTextUuid = label;
		}

		public void setLabelTextLogin(string label)
		{
			this.labelTextLogin = label;
		}
	}
}
