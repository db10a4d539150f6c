/*
 * Serializable container for an array of chapter hierarchy entries.
 */
using UnityEngine;

public class ChapterListModel : ScriptableObject
{
	public ChapterHierarchyModel[] chapterHierarchyList;
}
