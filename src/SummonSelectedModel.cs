/*
 * Scriptable object that stores one SummonTopPageController.SummonType value.
 */
using UnityEngine;

public class SummonSelectedModel : ScriptableObject
{
	public SummonTopPageController.SummonType type;

}
