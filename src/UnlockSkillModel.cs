/*
 * Holds an unlocked skill's master id and name, with the unit's name.
 */
using UnityEngine;

public class UnlockSkillModel : ScriptableObject
{
	public int skillMstId;
	public string unitName;
	public string name;
}
