/*
 * Bundles several API requests into one connection task that the page switcher runs. Requests are
 * added through the base GetData methods before Enqueue, which marks the group as started and
 * passes it, with a success callback, to RunPreTask.
 */
using UnityEngine;

/**
 * @brief 
 * 複数のAPIアクセスを纏めてPrototaskにするクラス。
 */
public class GroupConnectionTask : ConnectionTask
{
    bool started;
    System.Collections.Generic.List<APIRequestBase> requests = new System.Collections.Generic.List<APIRequestBase>();
    public System.Action OnSuccess;

	public GroupConnectionTask()
	: base()
	{
		useUnload = false;
	}

	public R AddRequest<R>(System.Action onSuccess = null, bool inOrder = false)
		where R  : APIRequestBase, new()
	{
        if (started)
        {
            Debug.LogWarning("Adding request after group has started");
        }
		var ret = GetData<R>(onSuccess, inOrder);
		requests.Add(ret);
		return ret;
	}

    public R AddRequest<R, M>(System.Action<M> onSuccess = null, bool inOrder = false)
        where R : APIRequestBase, new()
		where M : class
    {
        // After Enqueue this only logs a warning, and the request is still created and added to
        // the list.
        if (started)
        {
            Debug.LogWarning("Adding request after group has started");
        }
        var ret = GetData<R, M>(onSuccess, inOrder);
        requests.Add(ret);
        return ret;
    }

    public R AddRequestToServer<R, M>(System.Action<M> onSuccess = null, bool inOrder = false)
        where R : APIRequestBase, new()
        where M : class
    {
        if (started)
        {
            Debug.LogWarning("Adding request after group has started");
        }
        var ret = GetDataFromServer<R, M>(onSuccess, inOrder);
        requests.Add(ret);
        return ret;
    }

	/// <summary>
	/// Marks the group as started and hands it to the page switcher; OnSuccess is read at this
	/// point, so it must be set beforehand, and runs only when none of the requests was refused.
	/// </summary>
	public void Enqueue(PageSwitchManager.Effect effect = PageSwitchManager.Effect.PretaskNone)
	{
        started = true;
        System.Action onSuccess = OnSuccess;
        // The check runs when the pretask finishes. Every MsgPackDataAPI must have a
        // sysErrorStatus of STATUS_SUCCESS, requests of any other type always pass, and an empty
        // group passes too.
        Singleton<PageSwitchManager>.Instance.RunPreTask(this, () => { if (onSuccess != null && requests.TrueForAll(r => !(r is MsgPackDataAPI) || ((MsgPackDataAPI)r).sysErrorStatus == MsgPackDataHeader.STATUS_SUCCESS)) onSuccess(); }, effect);
	}

	#region static
	public static R EnqueuedRequest<R,M>(
        System.Action<M> onSuccess = null, bool inOrder = false, 
        PageSwitchManager.Effect effect = PageSwitchManager.Effect.PretaskNone)
		where R  : APIRequestBase, new()
		where M  : class
	{
		// Shorthand for a group of one request. The request is returned so the caller can keep it,
		// and onSuccess is the request's own callback, not the group's OnSuccess.
		GroupConnectionTask task = new GroupConnectionTask();
		R request = task.AddRequest<R, M>(onSuccess, inOrder);
		task.Enqueue(effect);

		return request;
	}
	#endregion
}
