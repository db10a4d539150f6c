/*
 * Keeps one TextureModel per category and file name in a dictionary held inside the DataBase
 * singleton, so every caller shares the same registry. ReserveLoad finds or creates a model and
 * asks it to reserve a load. A loader then picks the models that need fetching through
 * GetShouldLoadList. UnloadAllTexture unloads and drops every model that reports it may go.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Registry of texture models keyed by TextureModel.GetDbKey(category, fileName) and held in DataBase.
/// </summary>
public class TextureListModel {
	private Dictionary<string, TextureModel> list = new Dictionary<string, TextureModel>();

	/// <summary>
	/// Private, so the only instance is the one that Instance creates and registers in DataBase.
	/// </summary>
	private TextureListModel(){
	}

	public static TextureListModel Instance {
		get {
			// Looked up on every access. If DataBase holds none, a new one is made and stored, so
			// later lookups find that same object.
			TextureListModel instance = Singleton<DataBase>.Instance.GetModel<TextureListModel>();
			if (instance == null)
			{
				instance = new TextureListModel();
				Singleton<DataBase>.Instance.SetModel(instance);
			}
			return instance;
		}
	}

	public static TextureModel ReserveLoad(string category, string fileName, bool isProtected = false) {
		return ReserveLoad(category, fileName, null, isProtected);
	}

	/// <summary>
	/// onLoaded runs once the next connection task has downloaded the texture.
	/// </summary>
	public static TextureModel ReserveLoad(string category, string fileName, Action<TextureModel> onLoaded, bool isProtected = false) {
		// An existing model is reused, so repeat calls for one key share a single TextureModel,
		// and each call still runs ReserveLoad on it.
		TextureModel result = GetTextureModel(category, fileName);
		if (result == null)
		{
			// Made with CreateInstance, as Unity requires for a ScriptableObject, and initialised
			// before it is stored under its key.
			result = ScriptableObject.CreateInstance<TextureModel>();
			result.Init(category, fileName);
			Instance.list[TextureModel.GetDbKey(category, fileName)] = result;
		}
		result.ReserveLoad(onLoaded, isProtected);
		return result;
	}

	public static TextureModel GetTextureModel(string category, string fileName) {
		TextureModel result;
		// TryGetValue leaves result null when the key is absent, so a missing texture gives null,
		// not an exception.
		Instance.list.TryGetValue(TextureModel.GetDbKey(category, fileName), out result);
		return result;
	}

	public static List<TextureModel> GetTextureModelList() {
		// Returns a copy, so callers may change the registry while iterating the result.
		return new List<TextureModel>(Instance.list.Values);
	}

	public static List<TextureModel> GetShouldLoadList() {
		return Instance.list.Values.Where(model => model.IsShouldLoad()).ToList();
	}

	public static void UnloadAllTexture(bool force = false)
	{
		List<string> adjustList = new List<string>();
		foreach (KeyValuePair<string, TextureModel> item in Instance.list)
		{
			// force is passed on to each model, which decides whether it may be unloaded.
			if (item.Value.IsShouldUnload(force)) {
				item.Value.Unload();
				adjustList.Add(item.Key);
			}
		}
		foreach (string adjust in adjustList) {
			Instance.list.Remove(adjust);
		}
	}
}
