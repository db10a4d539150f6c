/*
 * Holds the user's evolution materials as an array.
 */
using UnityEngine;

public class UserEvolutionMaterialDataModel : ScriptableObject
{
	public EvolutionMaterialData[] userEvolutionMaterialData;
}
