/*
 * Pairs a search category with its label.
 */
using UnityEngine;

public class UserSearchCategoryModel : ScriptableObject
{
	public string category;
	public string label;
}
