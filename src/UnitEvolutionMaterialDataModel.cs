/*
 * Names an evolution material both by id and as its master record, with a count.
 */
using UnityEngine;

public class UnitEvolutionMaterialDataModel : ScriptableObject
{
	public EvolutionMaterialMstModel evolutionMaterialMst;
	public int evolutionMaterialMstId;
	public int num;
}
