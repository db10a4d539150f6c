/*
 * Pairs limit break info with the resulting unit's simple data.
 */
using UnityEngine;

public class LimitBreakResultModel : ScriptableObject
{
	public LimitBreakInfoModel limitBreakInfo;
	public UnitSimpleModel unitData;
}
