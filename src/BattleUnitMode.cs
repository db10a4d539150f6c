/// <summary>
/// Lists the modes of a battle unit. Only the first eight members have their own values, zero to
/// seven. The rest are aliases, so Wait equals Inactive (3) and Deactive equals Appear (5), and
/// aliases compare and switch as one case.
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
	// Other spellings the callers use for the modes above.
	IDLE = Normal,
	Idle = Normal,
	NORMAL = Normal,
	Basic = Normal,
	Neutral = Normal,
	Standby = Normal,
	GoSlot = Normal,
	EXECUTE_SKILL = Skill,
	EXECUTE_ULTRA_SKILL = UltraSkill,
	INACTIVE = Inactive,
	Wait = Inactive,
	Pause = Inactive,
	Damaged = Inactive,
	OUT = Inactive,
	Enter = Inactive,
	IN_BARRIER = InBarrier,
	BARRIER = InBarrier,
	APPEAR = Appear,
	Deactive = Appear,
	Repop = Appear,
	RUN_AWAY = RunAway,
	BOSS_SP_MODE = SpModeNormal,
	SpMode = SpModeNormal,
	Move = SpModeNormal,
	Regular = SpModeNormal
}
