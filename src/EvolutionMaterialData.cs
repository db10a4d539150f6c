/*
 * Data-only ScriptableObject for one evolution material record with id, count and texts.
 */
using UnityEngine;

public class EvolutionMaterialData : ScriptableObject
{
	public string description;
	public int evolutionMaterialMstId;
	public string img;
	public int num;
	public string name;
}
