/*
 * Per-enemy stats record: identity and names, base combat values, six ailment resistances, a drop
 * table, level and growth parameters with initial and maximum values, and super armor, skill and
 * break timing values. GiantBossPartModel and OptionalEnemy both derive from this class, so any
 * field added here also appears on giant boss parts and optional enemies.
 */
using UnityEngine;

/// <summary>
/// EnemyModel
/// </summary>
public class EnemyModel : ScriptableObject
{
	public int enemyMstId;
	public string category;
	/// <summary>
	/// name and enemyname are separate strings; neither is derived from the other here.
	/// </summary>
	public string name;
    public string enemyname;
    public string tip;
	public int level;
	public int exp;
	public int attribute;
    public int battleType;
    public int moveType;
	public int attack;
	public int defense;
	public int hp;
	public int speed;
	public int type;
	public int poisonResistance;
	public int paralysisResistance;
	public int petrifactionResistance;
	public int silenceResistance;
	public int darknessResistance;
    public int curseResistance;
    /// <summary>
    /// Entries are DropItemModel, whose dropRate is per ten thousand, so 2500 is 25%.
    /// </summary>
    public DropItemModel[] dropItem;
	public double growingParameter;
    public int appearDistance;

	public int enemyLevel;
	public int enemyGrowingLevel;
	public int enemyGammaParameterExp;
	public int enemyGammaParameterAttack;
	public int enemyGammaParameterDefense;
	public int enemyGammaParameterHp;
	public int maxLevel;
	/// <summary>
	/// Each stat has an init and max pair; this class does no interpolation between them.
	/// </summary>
	public int expInitValue;
	public int expMaxValue;
	public int attackInitValue;
	public int attackMaxValue;
	public int defenseInitValue;
	public int defenseMaxValue;
	public int hpInitValue;
	public int hpMaxValue;
    public double superArmorAccessionStartTime;
    public double superArmorAccessionValuePerSecond;
    public double normalSuperArmorRate;
    public double attacksSuperArmorRate;
    public double skillSuperArmorRate;
    public double skillCriticalProbability;
    public double invokeSkillProbability;
    public double skillIntervalTime;
    public double counterThresholdComboOngoingTime;
    public int superArmorPoint;
    public double superArmorRecoveryPerSecond;
    public double breakRecoveryTime;

    /// <summary>
    /// EnemyModel.WeakJobType
    /// 
    /// job type. ref [[m_job_types]]
    /// </summary>
    public int weakJobType;

    /// <summary>
    /// EnemyModel.WeakJobName
    /// </summary>
    public string weakJobName;

    /// <summary>
    /// EnemyModel.PenetrateRate
    /// </summary>
    public EnemyPenetrateRateModel[] penetrateRate;

    /// <summary>
    /// EnemyModel.BreakDropPowerItemCount
    /// </summary>
    public int breakDropPowerItemCount;
}
