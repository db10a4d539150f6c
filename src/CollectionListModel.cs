/*
 * Pairs the collection entries with the unit master sort entries.
 */
using UnityEngine;

public class CollectionListModel : ScriptableObject
{
	public CollectionDetailModel[] collectionList;
	public UnitMstSortModel[] unitMstSortList;
}
