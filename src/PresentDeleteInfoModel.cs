using UnityEngine;

/// <summary>
/// Presents removed from the box (expired or over the limit).
/// </summary>
public class PresentDeleteInfoModel : ScriptableObject
{
	public int num;
}
