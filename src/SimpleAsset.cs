using UnityEngine;

public class SimpleAsset : MonoBehaviour
{
	public Texture[] TextureResources;
	public GameObject[] Prefabs;

	// Use this for initialization
	void Start()
	{
		// Each prefab is instantiated once at start; a null entry would fail Instantiate.
		foreach (var obj in Prefabs) {
			Object.Instantiate(obj);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
