using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Switches scenes through Application.LoadLevel and then loads the page in the new scene.
/// OnSceneLoaded reports the scene and whether it was already loaded (cached).
/// </summary>
public class SceneLoader : Singleton<SceneLoader>
{
	public event Action<string, bool> OnSceneLoaded;

	public void CleanLoad(string scene, string page, ConnectionTask preTask = null)
	{
		StartCoroutine(load(scene, () => Singleton<PageLoader>.Instance.CleanLoad(page, preTask)));
	}

	public void CleanLoad(string scene, GameObject page, ConnectionTask preTask = null)
	{
		StartCoroutine(load(scene, () => Singleton<PageLoader>.Instance.CleanLoad(page, preTask)));
	}

	IEnumerator load(string scene, Action loadPage)
	{
		SceneRoot root = (SceneRoot)FindObjectOfType(typeof(SceneRoot));
		bool cached = root != null && root.gameObject.name == scene;
		if (!cached)
		{
			// The pages go with the old scene.
			Singleton<PageLoader>.Instance.DestroyPageAll();
			Application.LoadLevel(scene);
			while (Application.isLoadingLevel) yield return null;
			if (FindObjectOfType(typeof(SceneRoot)) == null)
			{
				// The scene's own root object was not found; a bare one stands for it so the pages have a place.
				Debug.LogWarning("SceneLoader: scene not found: " + scene);
				new GameObject(scene).AddComponent<SceneRoot>();
			}
		}
		loadPage();
		while (Singleton<PageLoader>.Instance.Busy) yield return null;
		Debug.Log("SceneLoader: " + scene + " loaded" + (cached ? " (cached)" : string.Empty));
		if (OnSceneLoaded != null) OnSceneLoaded(scene, cached);
	}
}
