/*
 * A skill effect's type, obj, property, reflectHow and string reflectValue, plus six int arrays of
 * limits.
 */
using UnityEngine;

public class SkillEffectModel : ScriptableObject
{
	public int[] attributeLimits;
	public int[] battleTypeLimits;
	public int[] fieldLimits;
	public int[] jobLimits;
	public int[] moveTypeLimits;
	public int obj;
	public int property;
	public int[] rarityLimits;
	public int reflectHow;
	public string reflectValue;
	public int type;
}
