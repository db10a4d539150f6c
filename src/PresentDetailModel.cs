using UnityEngine;

/// <summary>
/// Name and image of what a present holds.
/// </summary>
public class PresentDetailModel : ScriptableObject
{
	public string img;
	public string name;
}
