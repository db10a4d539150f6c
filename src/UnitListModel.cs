using UnityEngine;

public class UnitListModel : ScriptableObject
{
	public bool needGetApi;
	public UnitSimpleModel[] unitList;

	/// <summary>
	/// Number of units the current filter shows (isVisible).
	/// </summary>
	public int VisibleLength
	{
		get
		{
			int n = 0;
			if (unitList != null) foreach (UnitSimpleModel u in unitList) if (u.isVisible) n++;
			return n;
		}
	}

	/// <summary>
	/// The index-th unit among those the filter shows, or null.
	/// </summary>
	public UnitSimpleModel GetVisibleItem(int index)
	{
		if (unitList != null)
			foreach (UnitSimpleModel u in unitList)
				if (u.isVisible && index-- == 0) return u;
		return null;
	}

	public UnitSimpleModel GetUnitByUnitDataId(int unitDataId)
	{
		if (unitList != null)
			foreach (UnitSimpleModel u in unitList)
				if (u.unitDataId == unitDataId) return u;
		return null;
	}
}
