/*
 * Holds one integer, add, as a ScriptableObject.
 */
using UnityEngine;

public class SkillValueModel : ScriptableObject
{
	public int add;
}
