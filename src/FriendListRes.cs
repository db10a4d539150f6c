using UniLinq;
using UnityEngine;


/// <summary>
/// Response with three FriendDataModel arrays (friendList, applyFriendList, applyingFriendList)
/// plus the application count and both maximums.
/// </summary>
public  class FriendListRes : BaseMsgPackDataRes
{
	public FriendDataModel[] friendList;
	public FriendDataModel[] applyFriendList;
	public FriendDataModel[] applyingFriendList;
	public int friendApplyCount;
	public int maxFriendApplyCount;
	public int maxFriendApplyingCount;
}
