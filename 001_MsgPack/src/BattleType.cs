/// <summary>
/// Values are implicit from 0, so inserting a member renumbers every later one.
/// </summary>
public enum BattleType
{
	Normal,
	Boss,
	Joint,
	Competition,
	Mass,
	Daily
}
