/// <summary>
/// stepStatus a step had when its battle began (1 new, 2 open, 3 cleared): a win from 1 or 2 is a
/// step's first clear.
/// </summary>
public enum QuestStepStatus
{
	FIRST_CLEAR = 1,
	CLEAR = 2
}
