using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One downloadable texture, registered in TextureListModel under GetDbKey(category, name).
/// </summary>
public class TextureModel : ScriptableObject
{
	public string Category { get; private set; }
	public string Name { get; private set; }
	public Texture2D Texture { get; private set; }

	private bool reserved;
	private bool isProtected;
	private List<Action<TextureModel>> onLoaded = new List<Action<TextureModel>>();

	public static string GetDbKey(string category, string fileName)
	{
		return category + "/" + fileName;
	}

	public static string GetServerPath(string category, string fileName)
	{
		return APIConfig.WEB_SERVER_URL + "/texture/" + GetDbKey(category, fileName);
	}

	public static string GetLocalPath(string category, string fileName)
	{
		return "texture/" + GetDbKey(category, fileName);
	}

	public void Init(string category, string fileName)
	{
		Category = category;
		Name = fileName;
	}

	// Protection sticks once any reservation asked for it.
	public void ReserveLoad(Action<TextureModel> onLoaded, bool isProtected)
	{
		reserved = true;
		this.isProtected |= isProtected;
		if (onLoaded != null) {
			this.onLoaded.Add(onLoaded);
		}
	}

	public bool IsShouldLoad()
	{
		return reserved && Texture == null;
	}

	// What the coming page reserved (its pretask runs before the unload) stays.
	public bool IsShouldUnload(bool force)
	{
		return !reserved && (force || !isProtected);
	}

	// A copy saved by the background download is read instead of the server's.
	public string GetLoadUrl()
	{
		string local = FileManager.GetPersistentDataPath(GetLocalPath(Category, Name));
		return File.Exists(local) ? "file://" + local : GetServerPath(Category, Name);
	}

	public void SetTexture(Texture2D texture)
	{
		Texture = texture;
		reserved = false;
		List<Action<TextureModel>> callbacks = onLoaded;
		onLoaded = new List<Action<TextureModel>>();
		foreach (Action<TextureModel> callback in callbacks) {
			callback(this);
		}
	}

	public void Unload()
	{
		if (Texture != null) {
			UnityEngine.Object.Destroy(Texture);
		}
		Texture = null;
	}
}
