/*
 * Response carrying one UserEvolutionMaterialDataModel in userEvolutionMaterialData.
 */
using UniLinq;
using UnityEngine;


public  class EvolutionMaterialRes : BaseMsgPackDataRes
{
	public UserEvolutionMaterialDataModel userEvolutionMaterialData;
}
