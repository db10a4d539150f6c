/*
 * One owned unit's state: stats in base, origin and current form, extension levels, skill levels,
 * materia, sale info and its master record.
 */
using UnityEngine;

public class UnitSimpleModel : ScriptableObject
{
	public int attack;
	public int baseAttack;
	public int baseDefense;
	public int baseHp;
	public string createDate;
	public int defense;
	public int evolLevel;
	public int extendAttackLv;
	public int extendDefenseLv;
	public int extendHpLv;
	public int extendPoint;
	public int extendTotalLv;
	public int hp;
	public bool includeParty;
	public int isLeader;
	/// <summary>
	/// Defaults to true, unlike the other flags, so a new model counts as visible until set
	/// otherwise.
	/// </summary>
	public bool isVisible = true;
	public int limitBreakLevel;
	public int limitMateriaCount;
	public int materia;
	/// <summary>
	/// Has this same type, so one unit's model can hold another model with materia applied.
	/// </summary>
	public UnitSimpleModel materiaEffectedUnitData;
	public MateriaData materiaMst;
	public int originAttack;
	public int originDefense;
	public int originHp;
	public int protectUnitSkill1;
	public int protectUnitSkill2;
	public SellPriceModel sellInfo;
	public int unitDataId;
	public int unitEsotericSkillLevel;
	public int unitExp;
	public int unitLevel;
	public UnitMstModel unitMst;
	public int unitMstId;
	public UnitStatusMstModel unitStatusMst;
	public int unitSuperSkillLevel;
	public string updateDate;
	/// <summary>
	/// Hides UnityEngine.Object.name. Reading name through an Object reference gives the asset name
	/// instead.
	/// </summary>
	public string name;

	/// <summary>
	/// The stored unit list's unit with this id, or null.
	/// </summary>
	public static UnitSimpleModel GetByUnitDataId(int unitDataId)
	{
		// A missing UnitListModel gives null rather than an exception. Otherwise the list's own
		// lookup decides the result.
		UnitListModel list = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
		return list == null ? null : list.GetUnitByUnitDataId(unitDataId);
	}
}
