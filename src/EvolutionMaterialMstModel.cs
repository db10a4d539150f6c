using UnityEngine;

/// <summary>
/// Master data of an evolution material.
/// </summary>
public class EvolutionMaterialMstModel : ScriptableObject
{
	public int attribute;
	public int gold;
	public int rarity;
	public string name;
}
