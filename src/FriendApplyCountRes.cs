/*
 * Response with only one int, friendApplyCount, and no nested model.
 */
using UniLinq;
using UnityEngine;


public  class FriendApplyCountRes : BaseMsgPackDataRes
{
	public int friendApplyCount;
}
