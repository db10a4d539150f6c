using System;
using MessagePack;
using UnityEngine;

namespace msgpack { }

/// <summary>
/// A call whose answer is a MessagePack *Res. The receiver gets the decoded Res whatever its status;
/// a status other than success also marks sysError, which APIManager reports as an API error.
/// </summary>
public class MsgPackDataAPI : APIRequestBase
{
	private Type resType = typeof(BaseMsgPackDataRes);
	private Action<BaseMsgPackDataRes> onReceive;
	private Action<MsgPackDataHeader> onError;

	// Still sent after an app version-up (APIManager skips the others).
	public bool VersionIndependent { get; set; }

	public bool sysError { get; private set; }
	public int sysErrorStatus { get; private set; }
	public string sysErrorMessage { get; private set; }

	public static MsgPackDataAPI CreateConnection<R>(string path, Action<R> onReceive = null) where R : BaseMsgPackDataRes
	{
		MsgPackDataAPI api = new MsgPackDataAPI();
		api.setUrl(path);
		api.setReceiver<R>(res => { if (onReceive != null) onReceive(res); });
		return api;
	}

	public static MsgPackDataAPI CreatePostConnection<Q, R>(string path, Q req, Action<R> onReceive = null) where R : BaseMsgPackDataRes
	{
		MsgPackDataAPI api = CreateConnection<R>(path, onReceive);
		api.CType = ConnType.POST;
		api.DataReq = new RequestData(req);
		return api;
	}

	public void SetOnError(Action<MsgPackDataHeader> onError)
	{
		this.onError = onError;
	}

	protected void setReceiver<R>(Action<R> receiver) where R : BaseMsgPackDataRes
	{
		resType = typeof(R);
		onReceive = res => receiver((R)res);
	}

	public override void SetOnSuccessEvent(Action onSuccess)
	{
		setReceiver<BaseMsgPackDataRes>(res => { if (onSuccess != null && res.header.IsSuccess()) onSuccess(); });
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setReceiver<BaseMsgPackDataRes>(res => { if (onSuccess != null && res.header.IsSuccess()) onSuccess(res.convert<M>(onSuccess.Method)); });
	}

	/// <summary>
	/// Decodes with the Res a subclass names in its SetOnSuccessEvent&lt;M&gt;, and hands both models on.
	/// </summary>
	public override void SetOnSuccessEvent<M1, M2>(Action<M1, M2> onSuccess)
	{
		SetOnSuccessEvent<M1>(null);
		onReceive = res => { if (res.header.IsSuccess()) { M1 m1 = res.convert<M1>(onSuccess == null ? null : onSuccess.Method); M2 m2 = res.convert<M2>(onSuccess == null ? null : onSuccess.Method); if (onSuccess != null) onSuccess(m1, m2); } };
	}

	protected override void OnReceive(byte[] body)
	{
		BaseMsgPackDataRes res;
		try {
			res = (BaseMsgPackDataRes)MessagePackSerializer.Deserialize(resType, body, Options);
		} catch (MessagePackSerializationException e) {
			res = null;
			Debug.LogWarning("MsgPackDataAPI " + Url + ": " + e.Message);
		}
		if (res == null || res.header == null) {
			sysError = true;
			sysErrorStatus = -1;
			sysErrorMessage = "broken response: " + Url;
			return;
		}
		sysError = !res.header.IsSuccess();
		sysErrorStatus = res.header.status;
		sysErrorMessage = res.header.errorMessage;
		if (sysError) {
			LoginFailurModel loginFail = MessagePackSerializer.Deserialize<LoginFailurRes>(body, Options).loginFail;
			if (loginFail != null) {
				Singleton<DataBase>.Instance.SetModel<LoginFailurModel>(loginFail);
			}
			if (onError != null) {
				onError(res.header);
			}
		}
		if (onReceive != null) {
			onReceive(res);
		}
	}
}
