/// <summary>
/// Animator states grouped by tens: attacks from 30, skills from 40, damage from 60 and so on. The
/// later names are aliases, such as Wait for Idle (0).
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
	Appear = 80,
	DamageEnd = 90,
	// Other spellings the callers use for the states above.
	Wait = Idle,
	Move = Forward,
	PatrolForward = Forward,
	BackStart = Back,
	Attack1 = Attack,
	SKILL = Skill,
	SkillOnGround = Skill,
	SkillInAir = SkillAir,
	UltraSkillAttack = UltraSkill,
	DamageStart = Damage
}
