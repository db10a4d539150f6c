/*
 * One app entry with a name, comment, icon image and link model.
 */
using UnityEngine;

public class DaldatraAppsModel : ScriptableObject
{
	public string appName;
	public string comment;
	public string iconImg;
	public DaldatraAppsLinkModel link;
}
