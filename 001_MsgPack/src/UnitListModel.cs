using UnityEngine;

public class UnitListModel : ScriptableObject
{
	public int VisibleLength;
	public bool needGetApi;
	public UnitSimpleModel[] unitList;
}
