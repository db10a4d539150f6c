/// <summary>
/// Off/on flag where OFF is 0 and ON is 1.
/// </summary>
public enum EnextIconOnState
{
	OFF,
	ON
}
