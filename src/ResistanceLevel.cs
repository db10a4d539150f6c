/// <summary>
/// Resistance steps with explicit values 0, 1, 3, 5, 7 and 8, so 2, 4 and 6 are unnamed.
/// </summary>
public enum ResistanceLevel
{
	None = 0,
	Weak = 1,
	Middle = 3,
	Strong = 5,
	Invalid = 7,
	Unavailable = 8
}
