using UnityEngine;

public class UnitEvolutionDetailModel : ScriptableObject
{
	public int partyCostOver;
	public UnitSimpleModel unitData;
	public UnitSimpleModel unitDataAfterEvolution;
	public UserDataModel user;
}
