/// <summary>
/// None is 0, so a default value means no friend unit is attached.
/// </summary>
public enum FriendType
{
	None,
	Helper,
	FromParty1,
	FromParty2,
	Enemy,
	Active,
	Skill,
	ShareHp,
	SeparateHp,
	// Other spellings the callers use for the types above.
	Player = None,
	General = None,
	Friend = Helper
}
