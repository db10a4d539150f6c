/*
 * Response with two plain int limits, for friend applications and applying, and no model.
 */
using UniLinq;
using UnityEngine;


public  class FriendApplyAndApplyingMaxCountRes : BaseMsgPackDataRes
{
	public int maxFriendApplyCount;
	public int maxFriendApplyingCount;
}
