/*
 * Lists the labelled value choices for one search category.
 */
using UnityEngine;

public class UserSearchValueModel : ScriptableObject
{
	public string category;
	public UserSearchValueListModel[] valueList;
}
