using UnityEngine;

public class UnitUnionMstModel : ScriptableObject
{
	public int UnionConsumeGrowthPtFactor;
}
