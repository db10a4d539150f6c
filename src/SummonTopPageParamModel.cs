using UnityEngine;

/// <summary>
/// The summon top page's tab and field choice, kept across visits.
/// </summary>
public class SummonTopPageParamModel : ScriptableObject
{
	// 0: none picked yet, 2-4: the tab buttons.
	public int ButtonId;
	public bool IsEvent;
	public int RotationPanelContentFieldId;
	// Field to show first when the page opens; used once.
	public int PreferredFieldId;
}
