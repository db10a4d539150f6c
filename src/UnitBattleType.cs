/// <summary>
/// Battle roles numbered 1 to 4; Short, Long, Magic and Healing are aliases.
/// </summary>
public enum UnitBattleType
{
	ShortPhysic = 1,
	LongPhysic,
	AttackMagic,
	HealingMagic,
	Short = ShortPhysic,
	Long = LongPhysic,
	Magic = AttackMagic,
	Healing = HealingMagic
}
