using UnityEngine;

/// <summary>
/// Moves objects between render layers and keeps whether the back key may act.
/// </summary>
public static class LayerManager
{
	public static bool IsBackInputEnabled = true;
	public static int BackInputLayer = Config.LAYER_DEFAULT;

	public static void ChangeLayerRecursively(Transform root, int layer)
	{
		GameObjectUtility.SetLayerRecursively(root.gameObject, layer);
	}

	public static void DisableBackInput()
	{
		IsBackInputEnabled = false;
	}

	public static void EnableBackInput(int layer = Config.LAYER_DEFAULT)
	{
		IsBackInputEnabled = true;
		BackInputLayer = layer;
	}
}
