/// <summary>
/// Values are implicit from 0; All is 2 and follows the two sides.
/// </summary>
public enum FieldTargetType
{
	Enemies,
	Players,
	All,
	// Other spellings the callers use; Others and Ours name the sides as seen by the players.
	Enemy = Enemies,
	Player = Players,
	Both = All,
	Others = Enemies,
	Ours = Players
}
