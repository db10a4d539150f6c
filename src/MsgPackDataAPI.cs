using System;
using System.Reflection;
using MessagePack;
using UnityEngine;

namespace msgpack { }

/// <summary>
/// A call whose answer is a MessagePack *Res. The receiver gets the decoded Res whatever its status;
/// a login failure or an exception status also marks sysError, which APIManager reports as an API error.
/// </summary>
public class MsgPackDataAPI : APIRequestBase
{
	private Type resType = typeof(BaseMsgPackDataRes);
	private Action<BaseMsgPackDataRes> onReceive;
	private Action<MsgPackDataHeader> onError;

	// Every model of a successful Res is kept in DataBase under its type before the receiver runs.
	protected bool KeepsModels { get; set; }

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
		MethodInfo method = onSuccess == null ? null : onSuccess.Method;
		onReceive = res => {
			if (!res.header.IsSuccess()) {
				return;
			}
			M1 m1 = res.convert<M1>(method);
			M2 m2 = res.convert<M2>(method);
			if (onSuccess != null) {
				onSuccess(m1, m2);
			}
		};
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
		// Maintenance is no error: the notice is kept and the next page switch turns to the maintenance page.
		bool maintenance = res.header.status == MsgPackDataHeader.STATUS_MAINTENANCE;
		if (maintenance) {
			Singleton<DataBase>.Instance.SetModel<MaintenanceModel>(MessagePackSerializer.Deserialize<MaintenanceRes>(body, Options).maintenance);
			Singleton<PageSwitchManager>.Instance.isMaintenance = true;
		}
		// A refusal (not enough stones, gate keys charged, box full...) is the receiver's to show; only a
		// login failure or the server's exception status stops the task as an API error.
		LoginFailurModel loginFail = maintenance || res.header.IsSuccess() ? null : MessagePackSerializer.Deserialize<LoginFailurRes>(body, Options).loginFail;
		sysError = loginFail != null || res.header.status >= NetUIErrorController.ERROR_API_STATUS;
		sysErrorStatus = res.header.status;
		sysErrorMessage = res.header.errorMessage;
		if (!maintenance && !res.header.IsSuccess()) {
			if (loginFail != null) {
				Singleton<DataBase>.Instance.SetModel<LoginFailurModel>(loginFail);
			}
			if (onError != null) {
				onError(res.header);
			}
		}
		if (KeepsModels && res.header.IsSuccess()) {
			foreach (FieldInfo field in resType.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				object model = field.GetValue(res);
				if (model != null && field.Name != "header") {
					Singleton<DataBase>.Instance.SetModel(field.FieldType, model);
				}
			}
		}
		if (onReceive != null) {
			onReceive(res);
		}
	}
}
