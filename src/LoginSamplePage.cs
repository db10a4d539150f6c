/*
 * Draws a test panel with a login column and a purchase column. Each button calls a
 * NativeInterfacePlugin static method directly: login/register, product list, a purchase of one
 * fixed product id, and consuming a remaining product. This page has no callback methods, so
 * results go to the plugin's UIController and PurchaseController.
 */
using UnityEngine;
using NativePlugin;

public class LoginSamplePage : MonoBehaviour {
	
	void OnGUI () {
		GUI.Label(new Rect((int)(35 * (Screen.width / 320)), 40, 400, 50), "Login API Test");

		if(GUI.Button (new Rect((int)(30 * (Screen.width / 320)), (int)(40 * (Screen.width / 320)), (int)(140 * (Screen.width / 320)), (int)(40 * (Screen.width / 320))),"LoginAndRegister"))
		{
			Debug.Log("LoginAndRegister");
			NativeInterfacePlugin.LoginAndRegister();
		}
		
		GUI.Label(new Rect((int)(215 * (Screen.width / 320)), 40, 400, 50), "Purchase API Test");
		
		if(GUI.Button(new Rect((int)(210 * (Screen.width / 320)), (int)(40 * (Screen.width / 320)),(int)(140 * (Screen.width / 320)),(int)(40 * (Screen.width / 320))),"Get ProductList"))
		{
			Debug.Log("Get ProductList");
			NativeInterfacePlugin.getProductList();
		}
		
		if(GUI.Button(new Rect((int)(210 * (Screen.width / 320)),(int)(90 * (Screen.width / 320)),(int)(140 * (Screen.width / 320)),(int)(40 * (Screen.width / 320))),"Request Purchase"))
		{
			// requestPurchase passes this id unchanged to the activity's googlePurchase method.
			string productid = "jp.co.daldatra.crosssummoner.100";
			Debug.Log("Request Purchase productid = "+ productid);
			NativeInterfacePlugin.requestPurchase(productid);
		}
		
		if(GUI.Button(new Rect((int)(210 * (Screen.width / 320)),(int)(140 * (Screen.width / 320)),(int)(140 * (Screen.width / 320)),(int)(40 * (Screen.width / 320))),"RequestConsume Remain Product"))
		{
			Debug.Log("Request Consume remain Product");
			NativeInterfacePlugin.requestConsumeProduct();
		}
	}
}
