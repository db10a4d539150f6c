/*
 * Next story target as world and field ids, with a shortcut flag.
 */
using UnityEngine;

public class NextStoryDataModel : ScriptableObject
{
	public bool enableShortcut;
	public int nextStoryFieldId;
	public int nextStoryWorldId;
}
