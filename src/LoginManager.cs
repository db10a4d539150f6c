using System.Collections.Generic;
using UnityEngine;
using NativePlugin;

/// <summary>
/// Signs in through NativeInterfacePlugin, whose callbacks arrive here by SendMessage (this object
/// is the plugin's UIController), and runs the registered finish callbacks once per sign-in.
/// </summary>
public class LoginManager : Singleton<LoginManager>
{
	private List<LoginOnFinish> onFinishCallBacks = new List<LoginOnFinish>();
	private string loginId;

	// True while signed in as the review account, which a review build asks for.
	public bool IsReviewLogin { get; private set; }

	public void AddLoginOnFinishCallBack(LoginOnFinish callBack)
	{
		onFinishCallBacks.Add(callBack);
	}

	public void Login()
	{
		Debug.Log("LoginManager: login start");
		NativeInterfacePlugin.LoginAndRegister();
	}

	public void ReLogin()
	{
		IsReviewLogin = false;
		Login();
	}

	public void ReReviewLogin()
	{
		IsReviewLogin = true;
		Login();
	}

	public void Logout()
	{
		loginId = null;
	}

	// NativeInterfacePlugin: sign-in done; result is the account id.
	void getLoginResult(string result)
	{
		loginId = result;
		Debug.Log("LoginManager: login success " + loginId);
		List<LoginOnFinish> callBacks = onFinishCallBacks;
		onFinishCallBacks = new List<LoginOnFinish>();
		foreach (LoginOnFinish callBack in callBacks)
		{
			callBack();
		}
	}

	// NativeInterfacePlugin: sign-in failed with an error status; the error dialog offers a new login.
	void getLoginErrorResult(string status)
	{
		Debug.LogWarning("LoginManager: login error " + status);
		NetUIErrorController errController = Singleton<PageSwitchManager>.Instance.ErrorUI.GetComponent<NetUIErrorController>();
		errController.ErrorNo = NetUIErrorController.ERROR_LOGIN_ERROR;
		Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(true);
	}
}
