/*
 * Runs one API request as a pre-task of a page switch. StartConnection wraps the request in a
 * CommonConnectionTask, sets its unload-all flags for asset bundles and textures to false, and
 * hands it to PageSwitchManager with the callback and transition effect.
 */
using System;
using UnityEngine;

///<summary>
/// 接続処理を色々とまとめた。
/// 汎用的なものはCommonConnectionTaskにAPIを追加して使って欲しい。
/// 特殊なものはIConnectionTaskを直接作成して欲しい。
///</summary>

public class BasicConnectionUtility : Singleton<BasicConnectionUtility>
{
	public void StartConnection(APIRequestBase apiRequest, Action onFinished = null, PageSwitchManager.Effect effect = PageSwitchManager.Effect.None )
	{
		if( onFinished == null )
		{
			// A null callback is replaced by a no-op, so RunPreTask is always given a delegate.
			onFinished = () => {} ;
		}

		CommonConnectionTask task = new CommonConnectionTask(apiRequest);
		task.SetUnloadAssetBundleAll(false);
		task.SetUnloadTextureAll(false,false);
		Singleton<PageSwitchManager>.Instance.RunPreTask( task, onFinished , effect );
	}	

	public class CommonConnectionTask : ConnectionTask
	{
		public CommonConnectionTask(APIRequestBase ApiRequest)
		{
			AddApiRequest(ApiRequest);
		}
	}
}
