/*
 * One received present's display data, whose is-prefixed fields are ints here, not bools.
 */
using UnityEngine;

public class PresentReceiveModel : ScriptableObject
{
	public int afterUnitDataId;
	public int attribute;
	public int battleType;
	public int categoryId;
	public int evolutionLevel;
	public string img;
	public int isLimitBreak;
	public int isNew;
	public int isPresent;
	public int presentDataId;
	public int rarity;
	public string name;
}
