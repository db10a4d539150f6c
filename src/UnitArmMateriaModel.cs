/*
 * Pairs a status string with the unit data it belongs to.
 */
using UnityEngine;

public class UnitArmMateriaModel : ScriptableObject
{
	public string status;
	public UnitSimpleModel unitData;
}
