/// <summary>
/// Starts at 1, so a zero value names no operation.
/// </summary>
public enum UnitSkillReflectHow
{
	Addition = 1,
	Subtraction,
	Multiplication,
	Division,
	Assignment
}
