/*
 * Base for the work that runs around a connection. Subclasses queue API requests through the
 * GetData overloads and reserve textures and asset bundles. GetNextAPI then hands out the requests
 * in FIFO order and returns null once the queue is empty. GetData does not queue a request whose
 * model GetModel already returns; it calls the success callback at once instead. The unload flags
 * decide what ResourceUnload releases.
 */
using System.Collections.Generic;
using System;
using CoroutineExtention;
using System.Collections;

public abstract class ConnectionTask
{
	private Queue<APIRequestBase> apiQueue = new Queue<APIRequestBase> ();

	protected bool useUnload { get; set;}

	public UIType uiType { get; protected set; }
	public RetryType retryType { get; protected set; }
	
	// Texture load option - setting case by case target.
	private HashSet<string> textureProtectedCategory = new HashSet<string>(){
		"unit/icon",
		"field"
	};
	
	private bool enabledAssetBundleUnload = true;
	private bool enabledTextureUnload = true;
	private bool enabledTextureForceUnload = false;
	
	
	public enum RetryType
	{
		Retry,
		RetryOrCancel
	}
	
	public enum UIType
	{
		None,
		Simple,
		ProgressBar
	}

	public const bool USE_CACHED_MODEL = false;
	public const bool IN_ORDER = true;
	public const bool OUT_OF_ORDER = false;

	public ConnectionTask()
	{
		useUnload = true;
		uiType = UIType.None;
		retryType = RetryType.Retry;
	}

	public virtual void OnStartConnection()
	{
	}
	
	public void OnStartConnectionWithFooterTask()
	{
		Singleton<DataBase>.Instance.DeleteModel<FieldSummaryModel[]>();
		// The stored list is deleted before GetData looks for a model, so an earlier list does not
		// answer this request. Its callback then reserves the field backgrounds.
		GetData<HomeGetFieldSummaryListRequest, FieldSummaryModel[]>(onReceiveFieldSummary, OUT_OF_ORDER);
		
		GetData<MenuRequest, MenuDataModel>(null, OUT_OF_ORDER);
		GetData<FooterGetNextStoryRequest, NextStoryDataModel>(null, OUT_OF_ORDER);
		
		List<string> footerTextureList = new List<string>(); 
		footerTextureList.Add("footer_menu_parts.png"); 
		AddTextureList("atlas", footerTextureList, true);
		
		OnStartConnection();
	}
	
	private void onReceiveFieldSummary(FieldSummaryModel[] model)
	{
		List<string> backgroundList = new List<string>();
		foreach(FieldSummaryModel fieldSummary in model){
			// Only active summaries with a non-empty image name are kept, so img "a" becomes
			// "a.png". Because "field" is a protected category, AddTextureList reserves these
			// textures as protected.
			if(fieldSummary.active && !string.IsNullOrEmpty(fieldSummary.img))
				backgroundList.Add(fieldSummary.img + ".png");
		}
		AddTextureList("field", backgroundList);
		
	}
	
	protected void AddApiRequest(APIRequestBase api)
	{
		apiQueue.Enqueue(api);
	}
	
	public void SetUnloadAssetBundleAll(bool unload)
	{
		enabledAssetBundleUnload = unload;
	}
	
	public void SetUnloadTextureAll(bool unload, bool forceUnload = false)
	{
		enabledTextureUnload = unload;
		enabledTextureForceUnload = forceUnload;
	}
	
	public void ResourceUnload()
	{
		// useUnload gates both switches. Asset bundles are unloaded with false, while the texture
		// unload passes the force flag set by SetUnloadTextureAll.
		if(useUnload){
			if(enabledAssetBundleUnload){
				AssetbundleListModel.UnloadAllAssetbundle(false);
			}
			if(enabledTextureUnload){
				TextureListModel.UnloadAllTexture(enabledTextureForceUnload);
			}
		}
	}
	
	public APIRequestBase GetNextAPI()
	{
		return apiQueue.Count > 0 ? apiQueue.Dequeue() : null;
	}

	public int GetAPINum()
	{
		return apiQueue.Count;
	}

	public virtual void Cancel()
	{
	}

	protected void AddTextureList(string category, List<string> textureNames, bool setProtected = false)
	{
		// A category listed in textureProtectedCategory overrides a caller's false, so "field" and
		// "unit/icon" textures are reserved as protected.
		if(textureProtectedCategory.Contains(category)){
			setProtected = true;
		}
		
		foreach(string name in textureNames)
			TextureListModel.ReserveLoad(category, name, setProtected);
	}

	protected void AddAssetbundleList(string category, List<string> assetBundleNames, bool ignoreDependency = false, bool setProtected = false)
	{
		foreach(string name in assetBundleNames)
			AssetbundleListModel.ReserveLoad(category, name, ignoreDependency, setProtected);
	}
	
	protected R GetData<R>(Action onSuccess, bool inOrder = IN_ORDER) where R : APIRequestBase, new()
	{
		R api = new R();
		api.SetOnSuccessEvent(onSuccess);
		api.InOrder = inOrder;
		
		AddApiRequest(api);
		return api;
	}
	
	protected T GetData<T, M>(Action<M> onSuccess = null, bool inOrder = IN_ORDER) where T : APIRequestBase, new() where M : class
	{
		var api = new T();
		api.SetOnSuccessEvent<M>(onSuccess);
		api.InOrder = inOrder;
		
		// If GetModel already returns a model, the request is not queued and onSuccess runs
		// synchronously before GetData returns. The request object is returned in both cases.
		M m = api.GetModel<M>();
		if(m == null){
			AddApiRequest(api);
		}else{
			if(onSuccess != null){
				onSuccess(m);
			}
		}
		return api;
	}
	
	protected T GetData<T, M1, M2>(Action<M1, M2> onSuccess, bool inOrder = IN_ORDER) where T : APIRequestBase, new() where M1 : class where M2 : class
	{
		var api = new T();
		api.SetOnSuccessEvent<M1, M2>(onSuccess);
		api.InOrder = inOrder;

		M1 m = api.GetModel<M1>();
		M2 m2 = api.GetModel<M2>();
		// Both models must be present to skip the request; if either one is null, the whole
		// request is queued.
		if(m == null || m2 == null){
			AddApiRequest(api);
		}else{
			if(onSuccess != null){
				onSuccess(m, m2);
			}
		}
		return api;
	}
	
	protected T GetDataFromServer<T, M>(Action<M> onSuccess,bool inOrder = IN_ORDER)  where T : APIRequestBase, new() where M : class
	{
		// The stored model is deleted first, so the GetModel check in GetData starts without it.
		Singleton<DataBase>.Instance.DeleteModel<M>();
		return GetData<T, M>(onSuccess , inOrder );
	}

}
