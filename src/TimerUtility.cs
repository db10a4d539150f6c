using System;
using UnityEngine;

/// <summary>
/// Countdown texts for event deadlines and gate key timers.
/// </summary>
public class TimerUtility : Singleton<TimerUtility>
{
	// "HH:mm:ss" remaining from now, as the server sends it, turned into the moment it ends.
	public DateTime GetLimitDateTime(string remainTime)
	{
		return DateTime.Now + TimeSpan.Parse(remainTime);
	}

	// Time left until limit in the given format; zero once it has passed.
	public string GetRemainTimeByFormat(string format, DateTime limit)
	{
		TimeSpan remain = limit - DateTime.Now;
		if (remain < TimeSpan.Zero) remain = TimeSpan.Zero;
		return format.Replace("HH", ((int)remain.TotalHours).ToString("00")).Replace("mm", remain.Minutes.ToString("00")).Replace("ss", remain.Seconds.ToString("00"));
	}

	// Days left while a day or more remains, otherwise hours, minutes and seconds.
	public string GetRemainDayOrTime(DateTime end)
	{
		TimeSpan remain = end - DateTime.Now;
		if (remain.TotalDays >= 1) return string.Format("残り{0}日", remain.Days);
		return "残り" + GetRemainTimeByFormat("HH:mm:ss", end);
	}
}
