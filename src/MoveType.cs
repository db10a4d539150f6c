/// <summary>
/// Movement kinds: Ground is 1 and Air is 2, leaving 0 unnamed.
/// </summary>
public enum MoveType
{
	Ground = 1,
	Air
}
