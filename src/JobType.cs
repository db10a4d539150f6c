/// <summary>
/// Weapon and job kinds numbered 1 to 10, leaving zero unnamed.
/// </summary>
public enum JobType
{
	DoubleHandedSword = 1,
	SingleHandedSword,
	Spear,
	HeavyArm,
	Gun,
	Bow,
	Chant,
	Staff,
	BareHands,
	Special
}
