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
	SpModeNormal,
	Wait,
	BARRIER,
	Damaged,
	Regular,
	Repop,
	OUT,
	Move,
	Pause,
	Standby,
	Enter,
	GoSlot,
	// Other spellings the callers use for the modes above.
	IDLE = Normal,
	Idle = Normal,
	NORMAL = Normal,
	Basic = Normal,
	Neutral = Normal,
	EXECUTE_SKILL = Skill,
	EXECUTE_ULTRA_SKILL = UltraSkill,
	INACTIVE = Inactive,
	Deactive = Inactive,
	IN_BARRIER = InBarrier,
	APPEAR = Appear,
	RUN_AWAY = RunAway,
	BOSS_SP_MODE = SpModeNormal,
	SpMode = SpModeNormal
}
