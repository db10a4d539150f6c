/// <summary>
/// Starts at 1, so a default zero names no quest type.
/// </summary>
public enum EquestType
{
	MainStory = 1,
	UnitQuest,
	FreeQuest,
	FreeEventQuest,
	QUEST_TUTORIAL,
	// Other spellings the callers use for the types above.
	Main = MainStory,
	QUEST_STORY = MainStory,
	Unit = UnitQuest,
	unit_quest = UnitQuest,
	MainStoryOpen = UnitQuest,
	Free = FreeQuest,
	Event = FreeEventQuest,
	EventStory = FreeEventQuest,
	QUEST_EVENT = FreeEventQuest
}
