/*
 * Holds an attribute, its level and an attack value named needAttack.
 */
using UnityEngine;

public class UserAttributeDetailModel : ScriptableObject
{
	public int attribute;
	public int attributeLevel;
	public int needAttack;
}
