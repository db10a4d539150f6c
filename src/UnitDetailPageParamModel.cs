using UnityEngine;

/// <summary>
/// Where the unit detail page returns to when opened from summon results.
/// </summary>
public class UnitDetailPageParamModel : ScriptableObject
{
	public PageName returnTo;
}
