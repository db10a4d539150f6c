/// <summary>
/// Item kinds numbered 1 to 9, so the default value 0 names none of them.
/// </summary>
public enum ItemType
{
	Unit = 1,
	Item,
	SummonStone,
	Gold,
	GachaPoint,
	Medal,
	Materia,
	StrengthenPoint,
	EvolutionMaterial
}
