/*
 * Returns the current UTC time as whole seconds since the Unix epoch; the int cast truncates the
 * fraction.
 */
using System;

public static class DateTimeUtility
{
	public static int GetUnixTimeStampNow()
	{
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
}
