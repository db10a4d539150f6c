/*
 * Serializable record of a unit's fixed battle values: identity and leader flags; attribute, job,
 * move and field types; base stats; per-status resistances; skills and drops; super armor and
 * break timing; and AI tuning split into player and enemy sets. BattleUnitRuntimeParameter copies
 * hp, skillCount, ultraSkillPower and superArmorPoint from it, and BattleUnitHelper reads its hp,
 * attribute and dropItems.
 */
using System;

/// <summary>
/// ユニットの初期パラメータ(サーバーの値から作られる)
/// </summary>
[Serializable]
public class BattleUnitParameter
{
	/// <summary>
	/// One penetration rate entry, tagged by job type, move type, field type and rarity.
	/// </summary>
	[Serializable]
	public class PenetrateRate
	{
		public JobType jobType;
	public MoveType moveType;
	public int fieldType;
	public int rarity;
		public float penetrateRate;
	}

	public int masterId;
	public string name;
	public string tip;
	public EnemyType type;
	public FriendType friendType;
	public int friendMaxDistance;
	public bool isLeader;
	public bool isOption;
	public int exp;

	public UnitBattleAttribute attribute;
	public UnitBattleType unitBattleType;
	public JobType jobType;
	public MoveType moveType;
	public int fieldType;
	public int rarity;

	public int hp;
	public int attack;
	public int defence;
	public float speed;
	public int attackPenetrate;
	public PenetrateRate[] penetrateRates;

	public ResistanceLevel poisonResistance;
	public ResistanceLevel paralysisResistance;
	public ResistanceLevel curseResistance;
	public ResistanceLevel petrifactionResistance;
	public ResistanceLevel darknessResistance;
	public ResistanceLevel silenceResistance;

	public int superSkillLevel;
	public int esotericSkillLevel;
	public UnitSkillCommand[] skills;
	public int skillCount;
	public float ultraSkillPower;
	public ItemData[] dropItems;

	// スーパーアーマー・ブレイク
	public int superArmorPoint;
	public float superArmorRecoveryPerSecond;
	public float breakRecoveryTime;

	// プレイヤー用AI値
	public float skillRecoveryTimeMin;
	public float skillRecoveryTimeMax;
	public float playerNormalSuperArmorRate;
	public float playerAttacksSuperArmorRate;
	public float playerSkillSuperArmorRate;
	public float skillCriticalProbability;

	// 敵用AI値
	public float enemySuperArmorAccessionStartTime;
	public float enemySuperArmorAccessionValuePerSecond;
	public float enemyNormalSuperArmorRate;
	public float enemyAttacksSuperArmorRate;
	public float enemySkillSuperArmorRate;
	public float invokeSkillProbability;
	public float skillIntervalTime;
	public float counterThresholdComboOngoingTime;
}
