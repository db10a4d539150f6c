/*
 * One collection entry: the unit detail, four evolution-stage details, an evolution level and two
 * story values.
 */
using UnityEngine;

public class CollectionDetailModel : ScriptableObject
{
	public int collectionEvolutionLevel;
	public UnitDetailModel evolutionUnitDetail1;
	public UnitDetailModel evolutionUnitDetail2;
	public UnitDetailModel evolutionUnitDetail3;
	public UnitDetailModel evolutionUnitDetail4;
	public UnitDetailModel unitDetail;
	public int unitStory1;
	public int unitStory2;
}
