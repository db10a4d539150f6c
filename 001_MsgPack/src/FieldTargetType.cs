/// <summary>
/// Values are implicit from 0; All is 2 and follows the two sides.
/// </summary>
public enum FieldTargetType
{
	Enemies,
	Players,
	All
}
