/*
 * Holds normal and event mission groups plus a present box limit flag.
 */
using UnityEngine;

public class MissionListModel : ScriptableObject
{
	public MissionInfoModel[] eventMission;
	public bool isPresentBoxMaxLimit;
	public MissionInfoModel[] normalMission;
}
