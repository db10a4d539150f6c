using UnityEngine;

public class PresentDataModel : ScriptableObject
{
	public int categoryId;
	public PresentDetailModel detail;
	public string message;
	public int num;
	public int objectId;
	public int presentDataId;

	/// <summary>
	/// Category 1 is a unit.
	/// </summary>
	public bool IsUnit()
	{
		return categoryId == 1;
	}
}
