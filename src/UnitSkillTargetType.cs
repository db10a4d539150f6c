/// <summary>
/// Target groups from Battle (1) to LeaderWithBattle (8); Friends, Own and All alias OnlyMyParty,
/// Self and WholeParty.
/// </summary>
public enum UnitSkillTargetType
{
	Battle = 1,
	OnlyMyParty,
	Self,
	WholeParty,
	Leader,
	Enemies,
	Player,
	LeaderWithBattle,
	Friends = OnlyMyParty,
	Own = Self,
	All = WholeParty
}
