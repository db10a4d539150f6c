using UniLinq;
using UnityEngine;


/// <summary>
/// Response wrapper carrying the friend requests the user has sent.
/// </summary>
public class ApplyingFriendListRes : BaseMsgPackDataRes
{
	public FriendDataModel[] applyingFriendList;
}
