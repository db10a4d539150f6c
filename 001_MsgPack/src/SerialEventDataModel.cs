using UnityEngine;

public class SerialEventDataModel : ScriptableObject
{
	public System.DateTime beginDate;
	public int dispBeginDate;
	public int dispEndDate;
	public System.DateTime endDate;
	public int eventId;
	public string eventName;
}
