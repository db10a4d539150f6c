/// <summary>
/// Where a quest step's conversation is placed, sent as quest_self_position: before the battle
/// (LEFT, the value the party select page sends) or after it (RIGHT).
/// </summary>
public enum SerifPosition
{
	LEFT = 1,
	RIGHT = 2
}
