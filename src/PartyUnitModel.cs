/*
 * Holds one party slot's unit stats and master data, and updateData refills them from a party edit
 * choice.
 */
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
	public string name;

	/// <summary>
	/// Puts the unit chosen in the party edit into this slot; the slot keeps its id and order.
	/// </summary>
	public void updateData(PartyEditRuntimeModel model, bool changedLeader)
	{
		// model.UnitModel, its unitMst and mst.leaderSkill below are read without null checks, so
		// each must be set.
		UnitSimpleModel unit = model.UnitModel;
		UnitMstModel mst = unit.unitMst;
		// Live stats come from the unit, and fixed traits from its master record.
		unitMstId = unit.unitMstId;
		unitDataId = unit.unitDataId;
		hp = unit.hp;
		attack = unit.attack;
		defense = unit.defense;
		originHp = unit.originHp;
		originAttack = unit.originAttack;
		originDefense = unit.originDefense;
		unitLevel = unit.unitLevel;
		limitBreakLevel = unit.limitBreakLevel;
		evolutionLevel = unit.evolLevel;
		unitUniqueId = mst.unitUniqueId;
		name = mst.name;
		shortName = mst.shortName;
		teamName = mst.teamName;
		jobName = mst.jobName;
		assetName = mst.assetName;
		img = mst.img;
		attribute = mst.attribute;
		rarity = mst.rarity;
		deckCost = mst.deckCost;
		battleType = mst.battleType;
		jobType = mst.jobType;
		moveType = mst.moveType;
		leaderSkillName = mst.leaderSkill.name;
		// Fields not assigned here keep what the slot held before: the numbered unit skills, the
		// super skill, unitStatusMst, isPartnerUnit, isCorrected and originUnitLevel.
		leaderSkillStatement = mst.leaderSkill.statement;
		// Reads as (changedLeader || model.IsLeader) ? 1 : 0, since ?: binds looser than ||; for
		// example, changedLeader false and IsLeader true gives 1.
		isLeaderUnit = changedLeader || model.IsLeader ? 1 : 0;
	}
}
