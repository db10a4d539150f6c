/*
 * Maintenance notice data: title, message, display times, closed flag, bgm and an app list.
 */
using UnityEngine;

public class MaintenanceModel : ScriptableObject
{
	public string bgm;
	public DaldatraAppsModel[] daldatraApps;
	public string dispEndTime;
	public string dispStartTime;
	public bool isClosed;
	public string message;
	public string title;
}
