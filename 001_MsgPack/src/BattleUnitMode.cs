/// <summary>
/// Implicit values from 0; reordering members changes any stored or compared integers.
/// </summary>
public enum BattleUnitMode
{
	Normal,
	Skill,
	UltraSkill,
	Inactive,
	InBarrier,
	Appear,
	RunAway,
	SpModeNormal
}
