using UnityEngine;

public class DaldatraAppsLinkModel : ScriptableObject
{
	public string android;
	public string ios;
}
