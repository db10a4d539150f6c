/*
 * One present, where IsUnit is true only when categoryId equals ItemIconUtility.CATEGORY_UNIT.
 */
using UnityEngine;

public class PresentDataModel : ScriptableObject
{
	public int categoryId;
	public PresentDetailModel detail;
	public string message;
	public int num;
	public int objectId;
	public int presentDataId;

	public bool IsUnit()
	{
		return categoryId == ItemIconUtility.CATEGORY_UNIT;
	}
}
