/*
 * Master record of one unit type: stats, resistances, skills, evolution and limit-break data, sale
 * and quest info, and flags used by the unit list.
 */
using UnityEngine;

public class UnitMstModel : ScriptableObject
{
	public string assetName;
	public int attribute;
	public int battleType;
	public int curseResistance;
	public int darknessResistance;
	public int deckCost;
	/// <summary>
	/// Several ids sit beside the objects they name, such as this pair, and nothing in this class
	/// keeps an id and its object in step.
	/// </summary>
	public SkillMstModel esotericSkillMst;
	public int esotericSkillMstId;
	public int evolutionLevel;
	public int evolutionUnitId;
	public int evolutionableLevel;
	public string flavorText;
	public string img;
	public bool isFoundQuest;
	public bool isLimitBreak;
	public bool isNew;
	public bool isPresent;
	public string jobName;
	public int jobType;
	public UnitLeaderSkillMst leaderSkill;
	public int leaderSkillMstId;
	public LimitBreakInfoModel limitBreakInfo;
	public int majorCharacter;
	public int moveType;
	public int paralysisResistance;
	public int petrifactionResistance;
	public int poisonResistance;
	public UnitQuestInfoModel questInfo;
	public int rarity;
	public UnitSellInfoModel sellInfo;
	public string shortName;
	public int silenceResistance;
	public SkillMstModel superSkillMst;
	public int superSkillMstId;
	public string teamName;
	public int uniqueUnitMinRarity;
	public int unitLevelRank;
	public UnitEvolutionMaterialDataModel[] unitLostEvolutionMaterial;
	public int unitMstId;
	public SkillMstModel unitSkill1;
	public SkillMstModel unitSkill2;
	public UnitStatusMstModel unitStatusMst;
	public int unitUniqueId;
	/// <summary>
	/// Hides UnityEngine.Object.name. Code holding a UnitMstModel reads this field, while code
	/// holding an Object reads the asset name.
	/// </summary>
	public string name;
}
