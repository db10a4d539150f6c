/// <summary>
/// Quest limit kinds numbered from 1, so default(EquestLimitType), which is 0, matches no member;
/// NONE, COUNT and TIME are aliases.
/// </summary>
public enum EquestLimitType
{
	None = 1,
	PlayTimes,
	PlayDuration,
	NONE = None,
	COUNT = PlayTimes,
	TIME = PlayDuration
}
