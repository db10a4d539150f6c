/*
 * Response carrying an array of UnitStoryMstModel in unitStoryList.
 */
using UniLinq;
using UnityEngine;


public  class UnitStoryListRes : BaseMsgPackDataRes
{
	public UnitStoryMstModel[] unitStoryList;
}
