/// <summary>
/// condition.status of a mission: 1 cleared (reward waiting), 2 reward received.
/// </summary>
public enum MissionCondition
{
	NONE = 0,
	CLEAR = 1,
	COMPLETE = 2
}
