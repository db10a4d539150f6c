using UnityEngine;

/// <summary>
/// 戦闘結果
/// </summary>
public class BattleEffectModel : ScriptableObject
{
    /// <summary>
    /// 0: (no reward)
    /// </summary>
    public const int rewardKindNone = 0;

    /// <summary>
    /// 1: clear reward
    /// </summary>
    public const int rewardKindClear = 1;

    /// <summary>
    /// 2: complete reward
    /// </summary>
    public const int rewardKindComp = 2;

    /// <summary>
    /// スコアランク
    /// </summary>
    public string scoreRank;

    /// <summary>
    /// スコア
    /// </summary>
    public long score;

    /// <summary>
    /// 基本スコア
    /// </summary>
    public long basicScore;

    /// <summary>
    /// コンボスコア
    /// </summary>
    public long comboScore;

    /// <summary>
    /// クリアタイムスコア
    /// </summary>
    public long clearTimeScore;

    /// <summary>
    /// ノーダメージスコア
    /// </summary>
    public long noInjuryScore;

    /// <summary>
    /// Part of the score for a finish by an esoteric skill.
    /// </summary>
    public long esotericFinishedScore;

    /// <summary>
    /// ダメージ無しですか？
    /// </summary>
    public bool noInjury;

    /// <summary>
    /// 戦闘続行中
    /// </summary>
    public bool isFinishedByEsoteric;

    /// <summary>
    /// 戦闘中の最大コンボ
    /// </summary>
    public int combo;

    /// <summary>
    /// クリアタイム
    /// </summary>
    public double clearTime;

    /// <summary>
    /// ユーザー取得経験値
    /// </summary>
    public int playerGainExp;

    /// <summary>
    /// The boost part of the player exp gained.
    /// </summary>
    public int playerGainExpBoost;

    /// <summary>
    /// セットされてあるパワーポイント
    /// </summary>
    public int strengthenPoint;

    /// <summary>
    /// ユーザーに配布された経験値(ランク毎)
    /// </summary>
    public int rankExp;

    /// <summary>
    /// ユーザーに配布された経験値(ランク毎)に加算する補正値
    /// </summary>
    public double scoreRankBonus;

    /// <summary>
    /// 重要
    /// </summary>
    public int nextExp;

    /// <summary>
    /// 重要
    /// </summary>
    public int gold;

    /// <summary>
    /// ユニットの経験値加減
    /// </summary>
    public UnitEffectModel[] unitEffect;

    /// <summary>
    /// ペンタグラム
    /// </summary>
    public PentagramEffectModel pentagramEffect;

    /// <summary>
    /// バトル演出状態
    /// </summary>
    public CompAchievementEffectModel[] compAchievementEffect;

    /// <summary>
    /// 重要
    /// </summary>
    public PlayerEffectModel playerBefore;

    /// <summary>
    /// 重要
    /// </summary>
    public PlayerEffectModel playerAfter;

    /// <summary>
    /// 重要
    /// </summary>
    public int playerMaxLevel;

    /// <summary>
    /// 重要
    /// </summary>
    public RewardItemEffectModel[] obtainedItems;

    /// <summary>
    /// 1: クリア報酬 2: コンプ報酬
    /// </summary>
    public int rewardKind;

    /// <summary>
    /// コンプクリア報酬
    /// </summary>
    public RewardItemEffectModel clearCompReward;

    /// <summary>
    /// スキルアンロック情報
    /// </summary>
    public UnlockSkillModel unlockSkill;

    /// <summary>
    /// ユニットストーリーの情報
    /// </summary>
    public UnitStoryMstModel[] unitStoryMst;

    /// <summary>
    /// ランキング情報
    /// </summary>
    public CompetitionRankModel[] rankingData;

    /// <summary>
    /// ：移動距離 値を-1で設定
    /// </summary>
    public int distance;
}
