using UnityEngine;

/// <summary>
/// A server error kept in DataBase for the next page to show; category tells which flow it came from.
/// </summary>
public class OnErrorModel : ScriptableObject
{
	public enum ErrorCategory
	{
		API_ERROR,
		STAMINA,
		PVP,
		SPQANDTF,
		DAY_QUEST,
		COMPETITION,
		ZONE,
		EVENT,
		JOINT,
		InvalidSessionError,
		DayQuest = DAY_QUEST,
		Competition = COMPETITION
	}

	public MsgPackDataHeader header;
	public ErrorCategory category;
	public bool willShowMessage;
}
