using UnityEngine;

public class UnitEvolutionDetailModel : ScriptableObject
{
	public int partyCostOver;
	public UnitSimpleModel unitData;
	public UnitSimpleModel unitDataAfterEvolution;
	public UserDataModel user;
	public UnitEvolutionMaterialDataModel[] userEvolutionMaterialList;

	/// <summary>
	/// The user's stock of the material, or null when the user has none.
	/// </summary>
	public UnitEvolutionMaterialDataModel GetEvolutionMaterialById(int evolutionMaterialMstId)
	{
		if (userEvolutionMaterialList != null)
			foreach (UnitEvolutionMaterialDataModel m in userEvolutionMaterialList)
				if (m.evolutionMaterialMstId == evolutionMaterialMstId) return m;
		return null;
	}
}
