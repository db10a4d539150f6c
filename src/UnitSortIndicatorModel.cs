using UnityEngine;

/// <summary>
/// Tells the sort page whether it sorts units (true) or friends (false).
/// </summary>
public class UnitSortIndicatorModel : ScriptableObject
{
	/// <summary>
	/// Indexes of the int array the sort page broadcasts with ExecuteSortMessage.
	/// </summary>
	public enum SortCategory
	{
		SortCategory,
		Ascend
	}

	public bool unitSortIndicator;
}
