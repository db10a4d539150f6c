/*
 * One mission group: event id and name, dates, open flag, level, current and next missions, and
 * completion rewards.
 */
using UnityEngine;

public class MissionInfoModel : ScriptableObject
{
	public MissionRewardModel[] compRewardList;
	public string dispDate;
	public string endDate;
	public int eventId;
	public string eventName;
	public bool isOpen;
	public MissionDataModel[] missionDataList;
	public int missionLevel;
	public MissionDataModel[] nextMissionDataList;
}
