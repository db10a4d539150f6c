/// <summary>
/// Values start at 0, so a default or zero-initialized field reads as None.
/// </summary>
public enum AttackType
{
	None,
	Normal,
	Skill,
	UltraSkill,
	Ground,
	Air,
	Land,
	Single,
	KATANA,
	MultiHit,
	Short,
	// Other spellings the callers use for the types above.
	SKILL = Skill,
	ULTRA_SKILL = UltraSkill,
	Esoteric = UltraSkill,
	BasicA = Normal,
	BasicB = Normal
}
