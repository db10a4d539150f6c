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
	// Other spellings the callers use for the types above.
	Player = None,
	General = None,
	Friend = Helper,
	// The two joint friend parties, by the names the SP mode and partner skill code use.
	Active = FromParty1,
	Skill = FromParty2,
	ShareHp = FromParty1,
	SeparateHp = FromParty2
}
