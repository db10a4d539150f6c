// Stand-in for the Facebook SDK (FB, FBResult, FacebookDelegate, Facebook.HttpMethod): a sign-in service that is never signed in.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	const string NotLoggedIn = "not logged in";

	/// <summary>
	/// Always false in this stub, whereas the Facebook SDK reports the real session state.
	/// </summary>
	public static bool IsLoggedIn { get { return false; } }

	/// <summary>
	/// Calls onInitComplete at once and ignores the other arguments, whereas the SDK initializes
	/// asynchronously.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (onInitComplete != null) onInitComplete();
	}

	// No account is signed in here: every login answers with an error.
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		if (callback != null) callback(new FBResult("", NotLoggedIn));
	}

	public static void Logout() { }

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		if (callback != null) callback(new FBResult("", NotLoggedIn));
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, WWWForm formData = null)
	{
		if (callback != null) callback(new FBResult("", NotLoggedIn));
	}
}
