using UnityEngine;

public class FriendListModel : ScriptableObject
{
	public int FriendListVisibleLength;
	public FriendDataModel[] applyFriendList;
	public FriendDataModel[] applyingFriendList;
	public int friendApplyCount;
	public FriendDataModel[] friendList;
}
