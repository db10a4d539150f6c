using UnityEngine;

/// <summary>
/// Whether the sale page was opened from the summon flow.
/// </summary>
public class UnitSalePageParamModel : ScriptableObject
{
	public bool isSummon;
}
