using System;
using msgpack;
using UnityEngine;


// フレンド一覧取得
public class FriendGetListRequest : MsgPackDataAPIRetryable
{
	public FriendGetListRequest() {}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		// The lists come flat in FriendListRes; they are gathered into the FriendListModel the
		// pages read from DataBase.
		setSuccessEvent<FriendListRes>(res => {
			FriendListModel model = ScriptableObject.CreateInstance<FriendListModel>();
			model.friendList = res.friendList;
			model.applyFriendList = res.applyFriendList;
			model.applyingFriendList = res.applyingFriendList;
			model.friendApplyCount = res.friendApplyCount;
			Singleton<DataBase>.Instance.SetModel<FriendListModel>(model);
			if (onSuccess != null) onSuccess((M)(object)model);
		});
	}
}
