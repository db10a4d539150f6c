/*
 * Holds a leader skill's name and statement text.
 */
using UnityEngine;

public class UnitLeaderSkillMst : ScriptableObject
{
	public string statement;
	public string name;
}
