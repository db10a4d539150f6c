using UniLinq;
using UnityEngine;


/// <summary>
/// Response with the applyFriendList array and friendApplyCount, a subset of FriendListRes.
/// </summary>
public  class FriendNoticeRes : BaseMsgPackDataRes
{
	public FriendDataModel[] applyFriendList;
	public int friendApplyCount;
}
