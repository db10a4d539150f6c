/*
 * Holds one reward item's count, text and name as plain fields.
 */
using UnityEngine;

public class InviteRewardItemModel : ScriptableObject
{
	public int num;
	public string txt;
	public string name;
}
