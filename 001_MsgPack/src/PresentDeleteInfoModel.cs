using UnityEngine;

public class PresentDeleteInfoModel : ScriptableObject
{
	public int num;
}
