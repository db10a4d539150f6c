/*
 * Event id and name, begin and end dates as strings, and display dates as ints.
 */
using UnityEngine;

public class SerialEventDataModel : ScriptableObject
{
	public string beginDate;
	public int dispBeginDate;
	public int dispEndDate;
	public string endDate;
	public int eventId;
	public string eventName;
}
