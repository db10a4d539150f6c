using UnityEngine;

public class PartyUnitModel : ScriptableObject
{
	public string assetName;
	public int attack;
	public int attribute;
	public int battleType;
	public int deckCost;
	public int defense;
	public int evolutionLevel;
	public int hp;
	public string img;
	public bool isCorrected;
	public int isLeaderUnit;
	public int isPartnerUnit;
	public string jobName;
	public int jobType;
	public string leaderSkillName;
	public string leaderSkillStatement;
	public int limitBreakLevel;
	public int moveType;
	public int originAttack;
	public int originDefense;
	public int originHp;
	public int originUnitLevel;
	public int partyDetailDataId;
	public int rarity;
	public string shortName;
	public string superSkillName;
	public string superSkillStatement;
	public string teamName;
	public int unitDataId;
	public int unitLevel;
	public int unitMstId;
	public int unitOrder;
	public string unitSkillMstName1;
	public string unitSkillMstName2;
	public string unitSkillMstStatement1;
	public string unitSkillMstStatement2;
	public UnitStatusMstModel unitStatusMst;
	public int unitUniqueId;
	public new string name;
}
