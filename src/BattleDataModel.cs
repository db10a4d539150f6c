using UnityEngine;

/// <summary>
/// 戦闘情報
/// </summary>
public class BattleDataModel : ScriptableObject
{
    /// <summary>
    /// サーバー返却されるユニットindexからクライアート用ユニットIndex取得
    /// （必ず並びが昇順で返却される前提）
    /// </summary>
    /// <returns>The client unit index.</returns>
    /// <param name="serverIndex">Server index.</param>
    /// <param name="totalCnt">Total cnt.</param>
    public static int GetClientUnitIndex(int serverIndex, int totalCnt = 4)
    {
        // The server order is ascending while the client indexes in reverse, so with totalCnt 4,
        // server index 1 maps to 3 and 4 maps to 0. The result is out of range if serverIndex is 0
        // or greater than totalCnt.
        return (totalCnt - serverIndex);
    }

	//オブジェクトID
	public long battleId;
	//戦闘バトルタイプ 1 通常戦闘 2 イベント戦闘 3 デイリークエスト戦闘 4 大ピンチイベントクエスト戦闘 5 共闘クエスト戦闘 6 大試練イベントクエスト戦 11 塔クエスト戦闘 12 複数討伐イベント戦闘 13 フレンド探索クエスト戦闘 14 討伐数報酬戦闘
	public int battleType;
	//クエストID
	public int questId;
	//クエストステップID
	public int questStepId;
	//マスID
	public int massId;
	//デイリークエストID
	public int dayQuestId;
	//デイリークエスト難易度
	public int dayQuestDifficulty;
	//大試練数値
	public int competitionQuestId;
	//共闘クエストID
	public int jointQuestId;
	//パーティーデータID
	public int partyDataId;
	//クエスト名
	public string questName;
	//ステージカテゴリ
	public string stageCategory;
	//ステージ名
	public string stageName;
	//戦闘背景（通常時）
	public string stageBgNormal;
	//戦闘背景（フィーバー時）
	public string stageBgFever;
	//戦闘BGMカテゴリ
	public string bgmCategory;
	//戦闘BGM（通常時）
	public string bgmName;
	//戦闘BGM（BOSS出現時）
	public string bossBgmName;
	//フィールドタイプ 1 砂漠 2 草原 3 海 4 火山 5 雪山
	public int fieldType;
	//合計獲得ユーザー経験値(以下の値を足した数になります)
	public int playerGainExp;
	//ユーザー経験値(基本値)
	public int unitGainExp;
	//獲得ゴールド
	public int gainGold;
	//パワーポイント
	public int strengthenPoint;
	//ラストステージであればtrue
	public bool isLastStage;

	/// <summary>
	/// The player's own stats for this battle.
	/// </summary>
	public PlayerModel player;
	/// <summary>
	/// The party as it fights.
	/// </summary>
	public PartyUnitDetailModel[] partyUnit;
	/// <summary>
	/// A second copy of the party kept next to partyUnit.
	/// </summary>
	public PartyUnitDetailModel[] plainePartyUnit;
	/// <summary>
	/// The enemy waves in order.
	/// </summary>
	public WaveModel[] wave;
	/// <summary>
	/// The achievements that can be completed during this battle.
	/// </summary>
	public BattleAchievementModel[] battleAchievement;
	/// <summary>
	/// Distance targets for competition quests.
	/// </summary>
	public CompetitionQuestTargetDistanceModel[] distance;
	/// <summary>
	/// The distances at which event enemies appear.
	/// </summary>
	public EventQuestEnemyDistanceModel[] enemyAppearDistance;
	/// <summary>
	/// Friend distance rows.
	/// </summary>
	public FriendDistanceModel[] friendDistance;
	/// <summary>
	/// Friend parties used in friend search quests.
	/// </summary>
	public FriendPartyModel[] friendParty;
	/// <summary>
	/// Set only for battles that have a giant boss.
	/// </summary>
	public GiantBossModel giantBoss;
	
	//パワーアイテムドロップ確率
	public double powerItemDropProbability;
	//パワーアイテムドロップコンボ係数
	public double powerItemDropComboFactor;
	//パワーアイテムによるパワー回復率
	public double powerItemRecoveryFactor;
	//パワーアイテムドロップ上限
	public int powerItemDropMax;
	//パワーアイテム同時出現時のパワー回復減少係数
	public double powerItemRecoveryDecreaseFactor;
	//全パワーアイテムのドロップ確率
	public double allPowerItemDropProbability;

	//フィーバーアイテムドロップ確率
	public double feverItemDropProbability;
	//フィーバー持続時間
	public int feverItemDurationTime;
	//フィーバークールタイム
	public int feverItemIntervalTime;
	//フィーバー中の攻撃力倍率
	public double feverItemAttackFactor;

	//ユニットのHP成長値倍率
	public double hpGrowFactor;
	//ユニットの攻撃力成長値倍率
	public double attackGrowFactor;
	//ユニットの防御力成長値倍率
	public double defenseGrowFactor;

	//敵ユニットのHP上限
	public int enemyUpperHp;
	//敵ユニットの攻撃力上限
	public int enemyUpperAttack;
	//敵ユニットの防御力上限
	public int enemyUpperDefense;

	//敵出撃時の通常間隔
	public double appearEnemyWaitInterval;
	//敵出撃時の短い間隔
	public double appearEnemyWaitShortInterval;
	//敵を出せる上限（ラウンド数）
	public int enemyAppearLimitCount;
	//敵が出ない時間が続いたら強制出撃するまでの時間
	public int forceAppearEnemyInterval;
	//ハートアイテムドロップ確率
	public double hpItemDropProbability;

	//戦闘演出に使う変数群
	public BattleSettingModel setting;
}
