using UnityEngine;

/// <summary>
/// Marks the object dragged items are moved under while dragged, so they draw above the rest.
/// </summary>
public class DragDropRoot : MonoBehaviour
{
	public static Transform root;

	void Awake()
	{
		root = transform;
	}

	void OnDestroy()
	{
		if (root == transform) root = null;
	}
}
