/*
 * Every AddChild overload ends in attach, which parents the object, copies the parent's layer and
 * resets its local transform. A null parent leaves the object at the scene root with its own
 * layer, though the reset still runs.
 */
using UnityEngine;

/// <summary>
/// Child creation and clean-up helpers: a new child sits at its parent's origin on its layer.
/// </summary>
public static class GameObjectUtility
{
	public static GameObject AddChild(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		attach(go, parent);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		// Instantiate adds a (Clone) suffix, so the name is set back to the prefab's plain name.
		go.name = prefab.name;
		attach(go, parent);
		return go;
	}

	public static GameObject AddChild(string name, GameObject parent, GameObject prefab)
	{
		GameObject go = AddChild(parent, prefab);
		// This name replaces the prefab name given by the inner AddChild.
		go.name = name;
		return go;
	}

	// Placed at the given transform's world position and rotation.
	public static GameObject AddChild(GameObject parent, GameObject prefab, Transform at)
	{
		GameObject go = AddChild(parent, prefab);
		// This runs after attach has reset the local pose, so the world pose from at wins, while
		// scale stays one.
		go.transform.position = at.position;
		go.transform.rotation = at.rotation;
		return go;
	}

	public static T AddChild<T>(string name, GameObject parent) where T : Component
	{
		return AddChild(name, parent).AddComponent<T>();
	}

	// A copy kept under the same parent as the original.
	public static GameObject Clone(string name, GameObject original)
	{
		GameObject go = (GameObject)Object.Instantiate(original);
		go.name = name;
		// Setting parent keeps the world pose, but Reset below moves the copy to the parent's
		// origin rather than the original's place.
		go.transform.parent = original.transform.parent;
		Reset(go);
		return go;
	}

	public static void Reset(GameObject go)
	{
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
	}

	public static void ClearChildren(GameObject parent)
	{
		foreach (Transform child in parent.transform)
		{
			Object.Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so detaching now makes childCount
		// zero at once for code in the same frame.
		parent.transform.DetachChildren();
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			// Recursion goes as deep as the hierarchy, and every descendant gets the same layer.
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	public static GameObject GetACertainComponentAsGameObject<T>() where T : Component
	{
		T component = (T)Object.FindObjectOfType(typeof(T));
		return component != null ? component.gameObject : null;
	}

	static void attach(GameObject go, GameObject parent)
	{
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		Reset(go);
	}
}
