/*
 * Draws a two-button test screen. One button initializes the native plugin. The other URL-escapes
 * a fixed greeting, wraps it in a linepaste URL and passes it to
 * NativeInterfacePlugin.lineSendMessageSend. A label below shows the last action. Init Plugin must
 * be pressed before sending, because the send uses the activity that InitPlugin fetches.
 */
using UnityEngine;
using NativePlugin;

public class LINE_Demo : MonoBehaviour {
	public GUIStyle buttonStyle;						// Used to display buy button
	private string androidAnnounceString;
	
	// Use this for initialization
	void Start () {
		androidAnnounceString = string.Empty;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI()
	{
		// Line
		if(GUI.Button(new Rect((int)(60 * (Screen.width / 320)), (int)(40 * (Screen.width / 320)), (int)(140 * (Screen.width / 320)), (int)(40 * (Screen.width / 320))), "Init Plugin"))
		{
			print ("init Plugin");
			androidAnnounceString = "plugin initialized";
			NativeInterfacePlugin.InitPlugin();
		}
		
		// Screen.width / 320 is integer division, so the scale is a whole number: a 1080-pixel
		// screen gives 3, and y 90 becomes 270. Below 320 pixels the scale is 0.
		if (GUI.Button ( 	new Rect( (int)(60 * (Screen.width / 320)), (int)(90 * (Screen.width / 320)), (int)(88 * (Screen.width / 320)), (int)(20 * (Screen.width / 320))),string.Empty, buttonStyle))
		{
			print ("post LINE Message");
			string message = "Hello from Crosssummoner Unity";
			message = System.Uri.EscapeUriString(message);
			string androidMessage = "linepaste:///?text=" + message;
			print ("LINE MSG = " + androidMessage) ;
			androidAnnounceString = "LINE Message from Unity : " + message;
			NativeInterfacePlugin.lineSendMessageSend(androidMessage);
		}
		showMessage(androidAnnounceString);
	}
	
	private void showMessage (string message)
	{
		int width = 400;
		int height = 50;
		GUI.Label (new Rect (10, 80, width, height), message);
	}
}
