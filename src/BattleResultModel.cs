using UnityEngine;

/// <summary>
/// 戦闘結果登録
/// </summary>
public class BattleResultModel : ScriptableObject
{
    /// <summary>
    /// バトルID
    /// </summary>
    public long battleId;

    /// <summary>
    /// クエストID
    /// </summary>
    public int questId;

    /// <summary>
    /// クエストステップID
    /// </summary>
    public int questStepId;

    /// <summary>
    /// マスID
    /// </summary>
    public int massId;

    /// <summary>
    /// デイリークエストID
    /// </summary>
    public int dayQuestId;

    /// <summary>
    /// デイリークエスト難易度
    /// </summary>
    public int dayQuestDifficulty;

    /// <summary>
    /// パーティーデータID
    /// </summary>
    public int partyDataId;

    /// <summary>
    /// 獲得ユーザ成長値
    /// </summary>
    public int unitGainExp;

    /// <summary>
    /// パワーポイント
    /// </summary>
    public int strengthenPoint;

    /// <summary>
    /// 戦闘結果 0: 負け 1: 勝ち
    /// </summary>
    public bool win;

    /// <summary>
    /// 召喚石による続行（使わなかった場合はnull）
    /// </summary>
    public bool isFinishedByEsoteric;

    /// <summary>
    /// 戦闘中の最大コンボ
    /// </summary>
    public int combo;

    /// <summary>
    /// 戦闘中に受けた最大ダメージ
    /// </summary>
    public int damage;

    /// <summary>
    /// バトル演出課題
    /// </summary>
    public BattleAchievementSendModel[] compAchievement;

    /// <summary>
    /// 獲得アイテム
    /// </summary>
    public GetItemModel[] getItem;

    /// <summary>
    /// 参加ユニット
    /// </summary>
    public PartyUnitStatusModel[] unitStatus;

    /// <summary>
    /// オプショナルエネミー
    /// </summary>
    public OptionalEmenyStatus[] optionalEnemyStatus;

    /// <summary>
    /// 大試練ID
    /// </summary>
    public int competitionQuestId;

    /// <summary>
    /// イベント距離
    /// </summary>
    public int competitionDistance;

    /// <summary>
    /// 最高フィーバー数
    /// </summary>
    public int fever;

    /// <summary>
    /// 複数討伐決着数
    /// </summary>
    public int enemySubjugation;
    /// <summary>
    /// Each Enc string travels next to the plain int field of the same name.
    /// </summary>
    public string competitionQuestIdEnc;
    /// <summary>
    /// Sent together with competitionDistance.
    /// </summary>
    public string competitionDistanceEnc;
    /// <summary>
    /// Sent together with fever.
    /// </summary>
    public string feverEnc;
    /// <summary>
    /// Sent together with enemySubjugation.
    /// </summary>
    public string enemySubjugationEnc;

    /// <summary>
    /// 共闘クエストID
    /// </summary>
    public int jointQuestId;

    /// <summary>
    /// 共闘距離
    /// </summary>
    public int jointDistance;

    /// <summary>
    /// 召喚石による続行（使わなかった場合はnull）
    /// </summary>
    public bool useSummonstoneContinued;

    /// <summary>
    /// 複数討伐戦闘
    /// </summary>
    public BattleEnemySubjugationModel[] battleEnemySubjugation;

    /// <summary>
    /// クリアタイム
    /// </summary>
    public double clearTime;
}
