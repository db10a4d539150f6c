/// <summary>
/// Groups are spaced by tens, so members within a group count up from its base.
/// </summary>
public enum UnitAnimatorState
{
	Idle,
	ForceIdle,
	Forward = 10,
	Back = 20,
	Attack = 30,
	AttackAir,
	Attack2,
	Attack3,
	Skill = 40,
	Jump,
	SkillAir,
	UltraSkillStart = 50,
	UltraSkill,
	Damage = 60,
	DamageMotion,
	Die = 70,
	Appear = 80
}
