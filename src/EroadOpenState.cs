/// <summary>
/// Closed or open state, with CLOSE as 0 and OPEN as 1.
/// </summary>
public enum EroadOpenState
{
	CLOSE,
	OPEN
}
