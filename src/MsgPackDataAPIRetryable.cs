using System;
using System.Text.RegularExpressions;

/// <summary>
/// Base of the *Request classes: the path follows the class name (QuestQuestRequest is /quest/quest,
/// UserSaveNameRequest /user/saveName); its models are kept in DataBase (ConnectionTask.GetData reads
/// them there), and the success event runs only for a successful status.
/// </summary>
public class MsgPackDataAPIRetryable : MsgPackDataAPI
{
	public MsgPackDataAPIRetryable()
	{
		Match name = Regex.Match(Regex.Replace(GetType().Name, "Request$", string.Empty), "^([A-Z][^A-Z]*)(.*)$");
		string action = name.Groups[2].Value;
		KeepsModels = true;
		setUrl("/" + name.Groups[1].Value.ToLowerInvariant() + (action.Length == 0 ? string.Empty : "/" + char.ToLowerInvariant(action[0]) + action.Substring(1)));
	}

	protected void setSuccessEvent<R>(Action<R> onSuccess) where R : BaseMsgPackDataRes
	{
		setReceiver<R>(res => { if (res.header.IsSuccess()) onSuccess(res); });
	}

	/// <summary>
	/// Sends the request body as MessagePack.
	/// </summary>
	protected void setPostData<Q>(Q req)
	{
		CType = ConnType.POST;
		DataReq = new RequestData(req);
	}
}
