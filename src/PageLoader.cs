/*
 * Every public load funnels into load, which first suspends or destroys pages by load type. It
 * then pushes the page being left onto PageRoot's history, and resumes the target if it was opened
 * or creates and opens it. Pages live in a name-keyed dictionary that only instantiate fills, and
 * currentPage names the last page loaded. AddLoad has no clean-up step, so earlier pages stay as
 * they were.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads page prefabs under the scene root and keeps them by name. Persistent pages are only
/// hidden by a clean load; a page the project does not hold is reported and the load still ends.
/// </summary>
public class PageLoader : Singleton<PageLoader>
{
	private Dictionary<string, PageRoot> pages = new Dictionary<string, PageRoot>();
	private HashSet<string> persistentPages = new HashSet<string>();
	private string currentPage;

	// True from a load until the frame after it, so the new page has run its Start.
	public bool Busy { get; private set; }

	public void Load(string page, ConnectionTask preTask = null) { load(page, null, preTask, PageSwitchManager.LoadType.Normal); }
	/// <summary>
	/// The prefab's name becomes the key, so prefab must not be null, and two prefabs with one name
	/// share a slot.
	/// </summary>
	public void Load(GameObject prefab, ConnectionTask preTask = null) { load(prefab.name, prefab, preTask, PageSwitchManager.LoadType.Normal); }
	public void AddLoad(string page, ConnectionTask preTask = null) { load(page, null, preTask, PageSwitchManager.LoadType.Additional); }
	public void AddLoad(GameObject prefab, ConnectionTask preTask = null) { load(prefab.name, prefab, preTask, PageSwitchManager.LoadType.Additional); }
	public void CleanLoad(string page, ConnectionTask preTask = null) { load(page, null, preTask, PageSwitchManager.LoadType.Clean); }
	public void CleanLoad(GameObject prefab, ConnectionTask preTask = null) { load(prefab.name, prefab, preTask, PageSwitchManager.LoadType.Clean); }
	public void Reload(string page, ConnectionTask preTask = null) { load(page, null, preTask, PageSwitchManager.LoadType.Reload); }
	public void Reload(GameObject prefab, ConnectionTask preTask = null) { load(prefab.name, prefab, preTask, PageSwitchManager.LoadType.Reload); }
	public void MustCleanLoad(string page, ConnectionTask preTask = null) { load(page, null, preTask, PageSwitchManager.LoadType.MustClean); }
	public void MustCleanLoad(GameObject prefab, ConnectionTask preTask = null) { load(prefab.name, prefab, preTask, PageSwitchManager.LoadType.MustClean); }

	public void AddPersistentPage(string page)
	{
		// Adding a name twice has no effect because this is a set, and only MustCleanLoad empties
		// it.
		persistentPages.Add(page);
	}

	// Creates the page hidden, ready for a later load.
	public void PreLoad(string page)
	{
		if (pages.ContainsKey(page)) return;
		PageRoot root = instantiate(page, null);
		if (root != null) root.gameObject.SetActive(false);
	}

	public PageRoot GetPage(string page)
	{
		PageRoot root;
		// TryGetValue leaves root null for an unknown name, so callers get null instead of an
		// exception.
		pages.TryGetValue(page, out root);
		return root;
	}

	public void SetPageActive(string page, bool active)
	{
		PageRoot root = GetPage(page);
		if (root != null) root.gameObject.SetActive(active);
	}

	public void DestroyPage(string page)
	{
		PageRoot root = GetPage(page);
		if (root == null) return;
		// The entry is removed before Close runs, so GetPage no longer finds this page while it
		// closes.
		pages.Remove(page);
		root.Close();
		Destroy(root.gameObject);
		if (currentPage == page) currentPage = null;
	}

	// Every page but exceptPage is closed and destroyed.
	public void DestroyPageAll(string exceptPage = null)
	{
		// Keys are copied first because DestroyPage removes entries, and changing a Dictionary
		// while enumerating it throws.
		foreach (string page in new List<string>(pages.Keys))
		{
			if (page != exceptPage) DestroyPage(page);
		}
	}

	void load(string page, GameObject prefab, ConnectionTask preTask, PageSwitchManager.LoadType loadType)
	{
		switch (loadType)
		{
			case PageSwitchManager.LoadType.Normal:
				// Normal only suspends the page being left, and only while it is still registered;
				// it stays in the dictionary for a later Resume.
				if (currentPage != null && currentPage != page && GetPage(currentPage) != null) pages[currentPage].Suspend();
				break;
			case PageSwitchManager.LoadType.Clean:
				foreach (string name in new List<string>(pages.Keys))
				{
					if (name == page) continue;
					// Persistent pages are suspended only when active, and inactive ones are left
					// alone.
					if (persistentPages.Contains(name)) { if (pages[name].gameObject.activeSelf) pages[name].Suspend(); }
					else DestroyPage(name);
				}
				break;
			case PageSwitchManager.LoadType.Reload:
				// Reload drops the target itself, so the code below finds no page and builds a
				// fresh instance that gets Open rather than Resume.
				DestroyPage(page);
				break;
			case PageSwitchManager.LoadType.MustClean:
				DestroyPageAll(null);
				persistentPages.Clear();
				break;
		}

		// If the clean-up above destroyed the current page, DestroyPage has already nulled
		// currentPage and no history entry is pushed; reloading the same page pushes nothing
		// either.
		if (currentPage != null && currentPage != page) PageRoot.PushHistory(currentPage);
		currentPage = page;

		// A page shown before comes back through onResume; the pretask goes to the page.
		PageRoot root = GetPage(page);
		if (root == null) root = instantiate(page, prefab);
		if (root != null && root.opened) root.Resume(preTask);
		else if (root != null) root.Open(preTask);
		Busy = true;
		StartCoroutine(finishNextFrame(page));
	}

	IEnumerator finishNextFrame(string page)
	{
		yield return null;
		Busy = false;
		Debug.Log("PageLoader: " + page + " loaded");
	}

	PageRoot instantiate(string page, GameObject prefab)
	{
		// With no prefab given, the page must exist as a Resources prefab at pages/ followed by
		// the page name.
		if (prefab == null) prefab = Resources.Load("pages/" + page, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("PageLoader: page not found: " + page);
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = page;
		SceneRoot scene = (SceneRoot)FindObjectOfType(typeof(SceneRoot));
		// Without a SceneRoot in the scene, the page stays at the hierarchy root.
		if (scene != null) go.transform.parent = scene.transform;
		PageRoot root = go.GetComponent<PageRoot>();
		if (root == null) root = go.AddComponent<PageRoot>();
		// The indexer would overwrite an entry of the same name, but both callers reach this only
		// when none exists.
		pages[page] = root;
		return root;
	}
}
