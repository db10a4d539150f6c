/// <summary>
/// Debug switches for battle units; None is zero and the seven others follow from one.
/// </summary>
public enum DebugStatus
{
	None,
	Unrivaled,
	SkillGaugeMax,
	SpecialGaugeMax,
	GiveFixedDamage,
	ReceiveFixedDamage,
	GiveHitInvalid,
	ReceiveHitInvalid
}
