/// <summary>
/// Arithmetic operations numbered 1 to 5, with short aliases such as Override for Assignment.
/// </summary>
public enum UnitSkillReflectHow
{
	Addition = 1,
	Subtraction,
	Multiplication,
	Division,
	Assignment,
	Add = Addition,
	Subtract = Subtraction,
	Multiply = Multiplication,
	Divide = Division,
	Override = Assignment
}
