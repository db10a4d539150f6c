using UnityEngine;

/// <summary>
/// Posts a named event to every object in the scene: each root object broadcasts it, so any
/// component with a method of that name receives the data.
/// </summary>
public class EventNoticeCenter : Singleton<EventNoticeCenter>
{
	public void PostEvent(string eventName, object sender, object data)
	{
		Debug.Log("EventNoticeCenter: " + eventName + " from " + sender);
		foreach (GameObject go in (GameObject[])FindObjectsOfType(typeof(GameObject)))
		{
			if (go.transform.parent == null) go.BroadcastMessage(eventName, data, SendMessageOptions.DontRequireReceiver);
		}
	}
}
