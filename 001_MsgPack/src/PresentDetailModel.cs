using UnityEngine;

public class PresentDetailModel : ScriptableObject
{
	public string img;
	public new string name;
}
