/*
 * Data asset holding one ability condition as an integer type and value pair.
 */
using UnityEngine;

public class AbilityConditionDetailModel : ScriptableObject
{
	public int conditionType;
	public int conditionValue;
}
