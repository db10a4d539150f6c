/// <summary>
/// Starts at 1, so a default zero names no quest type.
/// </summary>
public enum EquestType
{
	MainStory = 1,
	UnitQuest,
	FreeQuest,
	FreeEventQuest
}
