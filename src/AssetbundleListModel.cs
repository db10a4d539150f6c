/*
 * Keeps a registry of AssetbundleModel objects keyed by AssetbundleModel.GetDbKey(category,
 * fileName), held in the DataBase model store so all static methods share one dictionary.
 * ReserveLoad and ReserveDependencyLoad create and register models on first request. The
 * GetShould* lists pick models to version-check, load or resolve, and OnFinishLoading lets each
 * model update itself. getAssetBundle reads assets back, and the Unload methods drop models whose
 * IsShouldUnload allows it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetbundleListModel : IGameDataInspectorAvailable {
	private static AssetbundleListModel instance;
	private Dictionary<string, AssetbundleModel> list = new Dictionary<string, AssetbundleModel>();

	private AssetbundleListModel(){
	}

	public static AssetbundleListModel Instance {
		get {
			// Fetched from DataBase on every access; the first access creates an empty registry
			// and stores it there.
			instance = Singleton<DataBase>.Instance.GetModel<AssetbundleListModel>();
			if (instance == null)
			{
				instance = new AssetbundleListModel();
				Singleton<DataBase>.Instance.SetModel(instance);
			}
			return instance;
		}
	}

	/// <summary>
	/// Reuses the registered model for this key or creates, initialises and registers one; the
	/// model's ReserveLoad runs in both cases, so repeat requests re-reserve one object.
	/// </summary>
	public static AssetbundleModel ReserveLoad(string category, string fileName, bool ignoreDependency, bool isProtected=false) { 
		AssetbundleModel result = GetAssetbundleModel(category, fileName);
		if (result == null)
		{
			result = ScriptableObject.CreateInstance<AssetbundleModel>();
			result.Init(category, fileName);
			Instance.list[AssetbundleModel.GetDbKey(category, fileName)] = result;
		}
		result.ReserveLoad(ignoreDependency, isProtected);

		return result;
	}

	/// <summary>
	/// Reserves the child with ignoreDependency true, then records the link on both models so each
	/// can reach the other.
	/// </summary>
	public static AssetbundleModel ReserveDependencyLoad(AssetbundleModel parent, string category, string fileName) {
		AssetbundleModel result = ReserveLoad(category, fileName, true);
		parent.DepandencyChildren.Add(result);
		result.DepandencyParents.Add(parent);
		return result;
	}

	/// <summary>
	/// A bundle never reserved or not yet loaded is logged and yields null; the as cast also yields
	/// null, without a log, when the main asset is not a T.
	/// </summary>
	public static T getAssetBundle<T>(string category, string name) where T : class
	{
		AssetbundleModel model = GetAssetbundleModel(category, name);
		if (model == null || model.Assetbundle == null)
		{
			Debug.LogError("the assetbundle does not exist: category(" + category + ") name(" + name + ")");
			return (T)null;
		}
		return model.Assetbundle.mainAsset as T;
	}

	public static T getAssetBundle<T>(string category, string name, string fileName) where T : class
	{
		// Same checks as above, but loads the named asset with T as the requested type instead of
		// taking the main asset.
		AssetbundleModel model = GetAssetbundleModel(category, name);
		if (model == null || model.Assetbundle == null)
		{
			Debug.LogError("the assetbundle does not exist: category(" + category + ") name(" + name + ")");
			return (T)null;
		}
		return model.Assetbundle.Load(fileName, typeof(T)) as T;
	}

	public static AssetbundleModel GetAssetbundleModel(string category, string fileName) {
		string dbKey = AssetbundleModel.GetDbKey(category, fileName);
		if (!Instance.list.ContainsKey(dbKey)) {
			return null;
		}
		return Instance.list[dbKey];
	}

	/// <summary>
	/// Returns a separate list, so callers can change the registry while walking it; the two
	/// methods below work the same way.
	/// </summary>
	public static List<AssetbundleModel> GetShouldCheckServerVersionList() {
		List<AssetbundleModel> result = new List<AssetbundleModel>();
		foreach (AssetbundleModel list in Instance.list.Values) {
			if (!list.IsShouldCheckServerVersion()) {
				continue;
			}
			result.Add(list);
		}

		return result;
	}

	public static List<AssetbundleModel> GetShouldLoadList() {
		List<AssetbundleModel> result = new List<AssetbundleModel>();
		foreach (AssetbundleModel list in Instance.list.Values) {
			if (!list.IsShouldLoad()) {
				continue;
			}
			result.Add(list);
		}

		return result;
	}

	public static List<AssetbundleModel> GetShouldResolveDependencyList() {
		List<AssetbundleModel> result = new List<AssetbundleModel>();
		foreach (AssetbundleModel list in Instance.list.Values) {
			if (!list.IsShouldResolveDependency()) {
				continue;
			}
			result.Add(list);
		}
		
		return result;
	}
	
	public static bool hasAssetBundle(string category, string fileName)
	{
		return (GetAssetbundleModel(category, fileName) != null);
	}

	public static void UnloadAllAssetbundle(bool force = false)
	{
		List<string> adjustList = new List<string>();
		foreach (KeyValuePair<string, AssetbundleModel> item in Instance.list)
		{
			if (!item.Value.IsShouldUnload(force)) {
				continue;
			}

			item.Value.Unload();
			adjustList.Add(item.Key);
		}

		// Keys are removed after the loop because changing a Dictionary while enumerating it
		// throws.
		foreach (string adjust in adjustList) {
			Instance.list.Remove(adjust);
		}
	}

	public static void UnloadAssetbundle(string category, string fileName, bool force = false)
	{
		string dbKey = AssetbundleModel.GetDbKey(category, fileName);
		// Unknown keys and models that decline to unload are left alone.
		if (!Instance.list.ContainsKey(dbKey)) {
			return;
		}

		AssetbundleModel assetbundleModel = Instance.list[dbKey];
		if (!assetbundleModel.IsShouldUnload(force)) {
			return;
		}

		Instance.list[dbKey].Unload();
		Instance.list.Remove(dbKey);
	}

	public static void UnloadAssetbundleByCategory(string category, bool force = false)
	{
		List<string> adjustList = new List<string>();
		foreach (KeyValuePair<string, AssetbundleModel> item in Instance.list)
		{
			if (!item.Value.IsShouldUnload(force)) {
				continue;
			}

			if (item.Value.Category != category) {
				continue;
			}

			item.Value.Unload();
			adjustList.Add(item.Key);
		}

		foreach (string adjust in adjustList) {
			Instance.list.Remove(adjust);
		}
	}

	public static void OnFinishLoading(){
		foreach (AssetbundleModel model in Instance.list.Values) {
			model.UpdateOnFinishLoading();
		}
	}

	public Dictionary<string, object> GetGameData() {
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("list", this.list);
		return data;
	}
}
