/// <summary>
/// Groups are spaced by tens (10, 20, 30...), so members within a group count up from its base.
/// </summary>
public enum BossAnimatorState
{
	Idle,
	ForceIdle,
	LeftAttack1 = 10,
	LeftAttack2,
	LeftAttack3,
	CenterAttack1 = 20,
	CenterAttack2,
	CenterAttack3,
	RightAttack1 = 30,
	RightAttack2,
	RightAttack3,
	Appear = 40,
	LeftDie = 50,
	CenterDie,
	RightDie,
	Walk = 60,
	WalkEnd,
	AllAttack1 = 70,
	AllAttack2,
	AllAttack3
}
