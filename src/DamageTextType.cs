/// <summary>
/// Values are implicit from 0; adding members at the end keeps existing numbers stable.
/// </summary>
public enum DamageTextType
{
	Normal,
	Heal,
	Protect,
	UpDamage,
	DownDamage,
	Critical,
	Poison,
	Curse,
	Miss,
	Buff,
	// Other spellings the callers use for the types above.
	Attack = Normal,
	Status = Poison,
	CurseStatus = Curse,
	MISS = Miss
}
