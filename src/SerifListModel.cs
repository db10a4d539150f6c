using UnityEngine;

public class SerifListModel : ScriptableObject
{
	public SerifDetailModel[] serifList;

	/// <summary>
	/// Id of the conversation the lines belong to (0 when empty).
	/// </summary>
	public int GetSerifId()
	{
		return serifList == null || serifList.Length == 0 ? 0 : serifList[0].serifId;
	}

	public SerifDetailModel GetSerifDetailByIndex(int index)
	{
		return serifList == null || index < 0 || index >= serifList.Length ? null : serifList[index];
	}

	/// <summary>
	/// Index of the line with this serifOrder, or -1.
	/// </summary>
	public int GetSerifIndexDetailByOrder(int order)
	{
		if (serifList != null)
			for (int i = 0; i < serifList.Length; i++)
				if (serifList[i].serifOrder == order) return i;
		return -1;
	}

	public SerifDetailModel GetSerifDetailByOrder(int order)
	{
		return GetSerifDetailByIndex(GetSerifIndexDetailByOrder(order));
	}

	/// <summary>
	/// Index of the first breakpoint (serifGoto -1) at or after index, or -1.
	/// </summary>
	public int GetNextBreakpointIndex(int index)
	{
		if (serifList != null)
			for (int i = Mathf.Max(index, 0); i < serifList.Length; i++)
				if (serifList[i].serifGoto == -1) return i;
		return -1;
	}
}
