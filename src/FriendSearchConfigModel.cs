/*
 * Holds arrays of user search categories and user search values together.
 */
using UnityEngine;

public class FriendSearchConfigModel : ScriptableObject
{
	public UserSearchCategoryModel[] userSearchCategory;
	public UserSearchValueModel[] userSearchValue;
}
