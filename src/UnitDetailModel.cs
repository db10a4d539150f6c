/*
 * Holds a unit's full detail for display: stats, resistances, skill names and statements, job,
 * team and flavor text.
 */
using UnityEngine;

public class UnitDetailModel : ScriptableObject
{
	public string assetName;
	public int attack;
	public int attribute;
	public int battleType;
	public int collectionSort;
	public int curseResistance;
	public int darknessResistance;
	public int deckCost;
	/// <summary>
	/// Nothing here derives hp, attack or defense from these defaults, so both sets are kept
	/// exactly as given.
	/// </summary>
	public int defaultAttack;
	public int defaultDefense;
	public int defaultHp;
	public int defaultMaxLevel;
	public int defense;
	public string esotericSkillName;
	public string esotericSkillStatement;
	public int evolutionLevel;
	public string flavorText;
	public int hp;
	public string img;
	public string jobName;
	public string leaderSkillName;
	public string leaderSkillStatement;
	public int paralysisResistance;
	public int petrifactionResistance;
	public int poisonResistance;
	public int rarity;
	public int silenceResistance;
	public string superSkillName;
	public string superSkillStatement;
	public string teamName;
	public int unitLevel;
	public int unitMstId;
	public string unitSkillName1;
	public string unitSkillName2;
	public string unitSkillStatement1;
	public string unitSkillStatement2;
	/// <summary>
	/// Hides UnityEngine.Object.name. Code holding a UnitDetailModel reads this field, while code
	/// holding an Object reads the asset name.
	/// </summary>
	public string name;
}
