using UniLinq;
using UnityEngine;

/// <summary>
/// 各ユニットの情報
/// </summary>
public class PartyUnitDetailModel : ScriptableObject
{
    /// <summary>
    /// ユニット管理ID
    /// </summary>
    public int unitMstId;
    
    /// <summary>
    /// ユニットデータID
    /// </summary>
    public int unitDataId;

    /// <summary>
    /// リーダーユニットフラグ
    /// </summary>
    public bool isLeaderUnit;
    
    /// <summary>
    /// 助っ人ユニットフラグ
    /// </summary>
    public bool isPartnerUnit;
    
    /// <summary>
    /// ユニットのタイプ
    /// </summary>
    public string category;
    
    /// <summary>
    /// ユニットの名前
    /// </summary>
    public string name;
    
    /// <summary>
    /// ユニットのレベル
    /// </summary>
    public int unitLevel;
    
    /// <summary>
    /// ユニットの経験値
    /// </summary>
    public int unitExp;
    
    /// <summary>
    /// ユニットの属性
    /// </summary>
    public int attribute;
    
    /// <summary>
    /// ユニットのバトルタイプ
    /// </summary>
    public int battleType;
    
    /// <summary>
    /// ユニットの移動タイプ
    /// </summary>
    public int moveType;

    /// <summary>
    /// Job type, matched against an enemy's weakJobType and penetrateRate.
    /// </summary>
    public int jobType;

    /// <summary>
    /// Field id for the unit.
    /// </summary>
    public int fieldId;

    /// <summary>
    /// ユニットの稀少度
    /// </summary>
	public int rarity;
    
    /// <summary>
    /// ユニットの攻撃力
    /// </summary>
    public int attack;
    
    /// <summary>
    /// ユニットの防御力
    /// </summary>
    public int defense;
    
    /// <summary>
    /// ユニットのHP
    /// </summary>
    public int hp;
    
    /// <summary>
    /// ユニットの速度
    /// </summary>
    public int speed;
    
    /// <summary>
    /// ユニットの変調耐性（毒）
    /// </summary>
    public int poisonResistance;
    
    /// <summary>
    /// ユニットの変調耐性（麻痺）
    /// </summary>
    public int paralysisResistance;
    
    /// <summary>
    /// ユニットの変調耐性（石化）
    /// </summary>
    public int petrifactionResistance;
    
    /// <summary>
    /// ユニットの変調耐性（沈黙）
    /// </summary>
    public int silenceResistance;
    
    /// <summary>
    /// ユニットの変調耐性（暗闇）
    /// </summary>
    public int darknessResistance;
    
    /// <summary>
    /// ユニットの変調耐性（くじ運）
    /// </summary>
    public int curseResistance;
    
    /// <summary>
    /// ユニットのスーパースキルのマスターID
    /// </summary>
    public int superSkillMstId;
    
    /// <summary>
    /// ユニットのスーパースキルの名前
    /// </summary>
    public string superSkillName;
    
    /// <summary>
    /// スーパースキルレベル
    /// </summary>
    public int unitSuperSkillLevel;
    
    /// <summary>
    /// ユニットの奥義スキルのマスターID
    /// </summary>
    public int esotericSkillMstId;
    
    /// <summary>
    /// ユニットの奥義スキルの名前
    /// </summary>
    public string esotericSkillName;      
    
    /// <summary>
    /// ユニットの奥義スキルのサブタイトル
    /// </summary>
    public string esotericSkillSubtitle;
    
    /// <summary>
    /// 奥義スキルレベル
    /// </summary>
    public int unitEsotericSkillLevel;

    /// <summary>
    /// Attack penetration value.
    /// </summary>
    public int attackPenetrate;

    /// <summary>
    /// ユニットのスキルコマンド
    /// </summary>
    public SkillCommandsModel[] skillCommands;

    /// <summary>
    /// スキル発動候補の数
    /// </summary>
    public int skillCount;

    /// <summary>
    /// Power of the ultra skill.
    /// </summary>
    public double ultraSkillPower;

    /// <summary>
    /// Skill recovery time is drawn between the min and max values.
    /// </summary>
    public double skillRecoveryTimeMin;
    public double skillRecoveryTimeMax;
    /// <summary>
    /// These fields mirror the matching fields in EnemyModel.
    /// </summary>
    public double normalSuperArmorRate;
    public double attacksSuperArmorRate;
    public double skillSuperArmorRate;
    public double skillCriticalProbability;
    public double invokeSkillProbability;
    public double skillIntervalTime;
}
