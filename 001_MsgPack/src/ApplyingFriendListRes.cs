using UnityEngine;

public class ApplyingFriendListRes : BaseMsgPackDataRes
{
	public FriendDataModel[] applyingFriendList;
}
