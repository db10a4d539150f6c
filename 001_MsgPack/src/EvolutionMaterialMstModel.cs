using UnityEngine;

public class EvolutionMaterialMstModel : ScriptableObject
{
	public int attribute;
	public int gold;
	public int rarity;
	public new string name;
}
