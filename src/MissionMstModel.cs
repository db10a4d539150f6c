using UnityEngine;

/// <summary>
/// Master data of a mission.
/// </summary>
public class MissionMstModel : ScriptableObject
{
	public string description;
	public int eventId;
	public int missionId;
	public int missionLevel;
	public string missionName;
}
