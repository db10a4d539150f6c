using UnityEngine;

/// <summary>
/// One chapter of the story list.
/// </summary>
public class ChapterHierarchyModel : ScriptableObject
{
	public StoryMstModel[] stories;
}
