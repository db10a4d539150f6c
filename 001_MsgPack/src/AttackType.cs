/// <summary>
/// Values start at 0, so a default or zero-initialized field reads as None.
/// </summary>
public enum AttackType
{
	None,
	Normal,
	Skill,
	UltraSkill
}
