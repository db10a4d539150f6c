/*
 * Response carrying one CollectionListModel in collectionList.
 */
using UniLinq;
using UnityEngine;


public  class CollectionListRes : BaseMsgPackDataRes
{
	public CollectionListModel collectionList;
}
