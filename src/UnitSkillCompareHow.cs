/// <summary>
/// Comparison operators numbered 1 to 4, each with an alias spelling.
/// </summary>
public enum UnitSkillCompareHow
{
	GreaterThanOrEquals = 1,
	LessThanOrEquals,
	Equals,
	NotEquals,
	Equal_Higher = GreaterThanOrEquals,
	Equal_Lower = LessThanOrEquals,
	Equal = Equals,
	NotEqual = NotEquals
}
