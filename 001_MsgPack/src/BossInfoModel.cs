using UnityEngine;

public class BossInfoModel : ScriptableObject
{
	public string attributeIconLabel;
	public string attributeLabel;
	public string useBadConditionIconLabel;
	public string useBadConditionLabel;
	public string weakJobTypeLabel;
}
