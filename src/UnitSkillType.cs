/// <summary>
/// Skill kinds numbered 1 to 4, leaving 0 unnamed.
/// </summary>
public enum UnitSkillType
{
	Client = 1,
	Server,
	OwnUnitParameter,
	SkillTarget
}
