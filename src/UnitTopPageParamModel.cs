using UnityEngine;

/// <summary>
/// Return target and summon context of the unit top page.
/// </summary>
public class UnitTopPageParamModel : ScriptableObject
{
	public PageName returnTo;
	public bool isSummon;
}
