/// <summary>
/// Two terms numbered 1 and 2, so zero has no name.
/// </summary>
public enum UnitSkillEvaluateTerm
{
	DealedDamage = 1,
	DealDamage
}
