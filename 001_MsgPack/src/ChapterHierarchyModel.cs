using UnityEngine;

public class ChapterHierarchyModel : ScriptableObject
{
	public StoryMstModel[] stories;
}
