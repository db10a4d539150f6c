/*
 * Holds one collection sort value for a unit master.
 */
using UnityEngine;

public class UnitMstSortModel : ScriptableObject
{
	public int collectionSort;
}
