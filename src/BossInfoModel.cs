using UnityEngine;

/// <summary>
/// Texts and icons shown for the boss of a quest step.
/// </summary>
public class BossInfoModel : ScriptableObject
{
	public string attributeIconLabel;
	public string attributeLabel;
	public string useBadConditionIconLabel;
	public string useBadConditionLabel;
	public string weakJobTypeLabel;
}
