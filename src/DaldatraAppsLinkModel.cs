using UnityEngine;

/// <summary>
/// Store links of an app per platform.
/// </summary>
public class DaldatraAppsLinkModel : ScriptableObject
{
	public string android;
	public string ios;
}
