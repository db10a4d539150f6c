/// <summary>
/// Page names where None is 4 and Null shares that value. The alias summon_top_page shares
/// SummonTopPage's 0.
/// </summary>
public enum PageName
{
	SummonTopPage,
	UnitTopPage,
	UnitDetailPage,
	MateriaPage,
	None,
	Null = None,
	summon_top_page = SummonTopPage
}
