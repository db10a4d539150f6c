using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One downloadable asset bundle, registered in AssetbundleListModel under GetDbKey(category, fileName).
/// A bundle is loaded after the bundles it depends on (DepandencyChildren).
/// </summary>
public class AssetbundleModel : ScriptableObject
{
	public string Category { get; private set; }
	public string FileName { get; private set; }
	public AssetBundle Assetbundle { get; private set; }
	public List<AssetbundleModel> DepandencyChildren = new List<AssetbundleModel>();
	public List<AssetbundleModel> DepandencyParents = new List<AssetbundleModel>();

	private bool reserved;
	private bool ignoreDependency;
	private bool isProtected;

	public static string GetDbKey(string category, string fileName)
	{
		return category + "/" + fileName;
	}

	public string GetServerPath()
	{
		return APIConfig.WEB_SERVER_URL + "/assetbundle/" + GetDbKey(Category, FileName);
	}

	public void Init(string category, string fileName)
	{
		Category = category;
		FileName = fileName;
	}

	public void ReserveLoad(bool ignoreDependency, bool isProtected)
	{
		reserved = true;
		this.ignoreDependency = ignoreDependency;
		this.isProtected |= isProtected;
	}

	public bool IsShouldLoad()
	{
		return reserved && Assetbundle == null;
	}

	// A bundle about to be downloaded asks the server for its current version.
	public bool IsShouldCheckServerVersion()
	{
		return IsShouldLoad();
	}

	// Waits while a bundle it depends on is not loaded yet.
	public bool IsShouldResolveDependency()
	{
		return !ignoreDependency && DepandencyChildren.Exists(child => child.Assetbundle == null);
	}

	// What the coming page reserved (its pretask runs before the unload) stays.
	public bool IsShouldUnload(bool force)
	{
		return !reserved && (force || !isProtected);
	}

	public void SetAssetbundle(AssetBundle assetbundle)
	{
		Assetbundle = assetbundle;
	}

	public void Unload()
	{
		if (Assetbundle != null) {
			Assetbundle.Unload(false);
		}
		Assetbundle = null;
	}

	public void UpdateOnFinishLoading()
	{
		reserved = false;
	}
}
