/*
 * Holds one story quest's id, name, titles, status and type.
 */
using UnityEngine;

public class StoryMstModel : ScriptableObject
{
	public int questId;
	public string questName;
	public int questStatus;
	public int questType;
	public string subtitle;
	public string title;
}
