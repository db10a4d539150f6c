using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MessagePack;
using MessagePack.Resolvers;
using UnityEngine;

/// <summary>
/// One server call. APIManager sends it (Connection) and hands the body back to OnFinish;
/// ConnectionTask queues it with its success event, InOrder deciding whether it waits for the others.
/// </summary>
public abstract class APIRequestBase
{
	public enum ConnType
	{
		GET,
		POST
	}

	/// <summary>
	/// A request body: msgpack bytes for POST, or its public fields as query or form values.
	/// </summary>
	public class RequestData
	{
		private object body;
		public byte[] msgpack_data;

		public RequestData(object body)
		{
			this.body = body;
			msgpack_data = MessagePackSerializer.Serialize(body.GetType(), body, APIRequestBase.Options);
		}

		public string ToParam()
		{
			string param = string.Empty;
			foreach (FieldInfo field in body.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				param += (param.Length == 0 ? "?" : "&") + field.Name + "=" + WWW.EscapeURL(Convert.ToString(field.GetValue(body)));
			}
			return param;
		}

		public WWWForm ToForm()
		{
			WWWForm form = new WWWForm();
			foreach (FieldInfo field in body.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				form.AddField(field.Name, Convert.ToString(field.GetValue(body)));
			}
			return form;
		}
	}

	public static readonly MessagePackSerializerOptions Options = MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

	public string Url { get; protected set; }
	public bool InOrder { get; set; }
	public ConnType CType { get; protected set; }
	public RequestData DataReq { get; protected set; }

	// Set once the body has been handed to OnFinish.
	public bool IsFinished { get; private set; }

	protected void setUrl(string url)
	{
		Url = url;
	}

	public abstract void SetOnSuccessEvent(Action onSuccess);
	public abstract void SetOnSuccessEvent<M>(Action<M> onSuccess);
	public abstract void SetOnSuccessEvent<M1, M2>(Action<M1, M2> onSuccess);

	/// <summary>
	/// The model this request yields, when DataBase already holds it.
	/// </summary>
	public M GetModel<M>() where M : class
	{
		return Singleton<DataBase>.Instance.GetModel<M>();
	}

	public void Connection(Action<float> onProgress, Action<byte[], APIRequestBase> onReceive, Action<string> onError, string param, Hashtable headers, WWWForm form, byte[] rawBody)
	{
		IsFinished = false;
		string url = APIConfig.WEB_SERVER_URL + Url + param;
		WWW www;
		if (rawBody != null) {
			Dictionary<string, string> header = new Dictionary<string, string>();
			foreach (DictionaryEntry entry in headers) {
				header[(string)entry.Key] = (string)entry.Value;
			}
			www = new WWW(url, rawBody, header);
		} else if (form != null) {
			www = new WWW(url, form);
		} else {
			www = new WWW(url);
		}
		Singleton<APIManager>.Instance.StartCoroutine(wait(www, onProgress, onReceive, onError));
	}

	private IEnumerator wait(WWW www, Action<float> onProgress, Action<byte[], APIRequestBase> onReceive, Action<string> onError)
	{
		while (!www.isDone) {
			onProgress(www.progress);
			yield return null;
		}
		if (!string.IsNullOrEmpty(www.error)) {
			onError(www.error);
		} else {
			onReceive(www.bytes, this);
		}
	}

	public void OnFinish(byte[] res)
	{
		IsFinished = true;
		OnReceive(res);
	}

	protected abstract void OnReceive(byte[] res);
}
