/*
 * Sends a new user name. The reply is read as UserDataRes and converted for a non-null callback.
 */
using System;
using msgpack;
using UnityEngine;


// ユーザー名保存
public class UserSaveNameRequest : MsgPackDataAPIRetryable
{
	public UserSaveNameRequest() {}

	public void SetData(UserNameReq req)
	{
		// The request object is handed to setPostData as this request's post data.
		setPostData(req);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<UserDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
