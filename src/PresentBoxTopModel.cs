using UnityEngine;

public class PresentBoxTopModel : ScriptableObject
{
	public PresentDeleteInfoModel presentDeleteInfo;
	public PresentDataModel[] presentList;
	public int unitCount;
	public UserDataModel user;

	/// <summary>
	/// Index in presentList of the present with this id, or -1.
	/// </summary>
	public int getPresentIndexByDataId(int presentDataId)
	{
		if (presentList != null)
			for (int i = 0; i < presentList.Length; i++)
				if (presentList[i].presentDataId == presentDataId) return i;
		return -1;
	}

	/// <summary>
	/// Whether the stored present box holds a unit.
	/// </summary>
	public static bool HasUnit()
	{
		PresentBoxTopModel box = Singleton<DataBase>.Instance.GetModel<PresentBoxTopModel>();
		if (box != null && box.presentList != null)
			foreach (PresentDataModel p in box.presentList)
				if (p.IsUnit()) return true;
		return false;
	}
}
