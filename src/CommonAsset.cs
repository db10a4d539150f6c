using UnityEngine;

/// <summary>
/// Holds textures and prefabs for other scripts; nothing is spawned here.
/// </summary>
public class CommonAsset : MonoBehaviour
{
	public Texture[] TextureResources;
	public GameObject[] Prefabs;

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
