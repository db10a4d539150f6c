/*
 * Wraps a single integer, friendApplyCount, in a ScriptableObject for storage.
 */
using UnityEngine;

public class FriendApplyCountModel : ScriptableObject
{
	public int friendApplyCount;
}
