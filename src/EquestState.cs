/// <summary>
/// Quest progress from New (1) through Cleared (3); QUEST_NEW and CLEARED are aliases, and 0 has no
/// name.
/// </summary>
public enum EquestState
{
	New = 1,
	Trying,
	Cleared,
	QUEST_NEW = New,
	CLEARED = Cleared
}
