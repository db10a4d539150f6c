using UnityEngine;

public class MissionMstModel : ScriptableObject
{
	public string description;
	public int eventId;
	public int missionId;
	public int missionLevel;
	public string missionName;
}
