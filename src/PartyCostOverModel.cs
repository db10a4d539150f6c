/*
 * Party cost before and after, with an isPartyCostOver flag.
 */
using UnityEngine;

public class PartyCostOverModel : ScriptableObject
{
	public int afterCost;
	public int beforeCost;
	public bool isPartyCostOver;
}
