/*
 * Collects tuning values for unit motion, hit reactions and damage calculation in one serializable
 * class, which Unity fills from the inspector; the field initializers only act as defaults. The
 * class has no methods, so it neither checks nor uses any of these values, and any range they
 * should keep is up to the code that reads them.
 */
using UnityEngine;

[System.Serializable]
public class AISetting
{
    public GameObject runAwayEffect;//逃げ時の土煙
    public PhysicsMaterial2D normalUnitMaterial;
    public PhysicsMaterial2D damageUnitMaterial;
    public float jumpVelocity = 15;//ジャンプ初速
    public float jumpDirectionAssistRate = 1.0f;//ジャンプ方向の慣性アシスト

    public float forwardVelocityWhenSkill = 10f;//被弾時にスキル中のユニットが前方に押し出される速度
    public float canBackHeadDistance = 3f;//被ダメージ硬直時、カメラの画面外にでると、反対側から復活する。ワープ中に逆走していると、表示でミスリードになってしまうので画面外に出てもワープしないようにする   

    public float hitStopTimeScale = 0.01f;//ヒットストップの時間スケール

    public float criticalDamageFactor = 2f;//クリティカル判定のダメージ補正

    public float longPhysicAirAngle = 30;//落下線が水平線に対して、何度傾いているか

    public float attackDamageFactor = 0.2f;//攻撃値のダメージ計算の影響係数

    public float defendDamageFactor = 0.2f;//防御値のダメージ計算の影響係数

    /// <summary>
    /// With the defaults, the random damage multiplier spans 1 to 3, so the upper bound is three
    /// times the lower.
    /// </summary>
    public float randomFactorFrom = 1f;//ダメージ計算のランダム性の倍率の下限値
    public float randomFactorTo = 3f;//ダメージ計算のランダム性の倍率の上限値

    public float skillLevelDamageFactor = 0.05f;//ユニットのスキルレベルがダメージに与える影響係数

    public float attributeUpFactor = 1.5f;//相性がよいときのダメージ倍率
    public float attributeDownFactor = 0.2f;//相性が悪いときのダメージ倍率
    public float attributeUpperUpFactor = 2f;//属性が上位属性の場合のダメージ倍率
    public float attributeUpperDownFactor = 0.3f;//属性が上位属性で相性が悪い場合のダメージ倍率
    public float attributeSameTypeUpFactor = 1.2f;//ユニットタイプが同じ場合のダメージ倍率
    public float attributeSameTypeDownFactor = 0.8f;//ユニットタイプが同じで相性が悪い場合のダメージ倍率

    public float baseDamageFactor = 0.03f;//攻撃値や防御値からダメージ計算をする基礎点を計算するときの係数
    /// <summary>
    /// Both bounds default to 10, so with the defaults the lower and upper limits are the same
    /// value.
    /// </summary>
    public int damageMinWhenValueIsMinus = 10;
    public int damageMaxWhenValueIsMinus = 10;

    /// <summary>
    /// The attack and skill factors default to 0.9 and the escape factor to 1.1; used as
    /// multipliers, a 10-unit range would become 9 and 11 respectively.
    /// </summary>
    public float attackRangeStopMoveFactor = 0.9f;
    public float tightSkillRangeStopMoveFactor = 0.9f;
    public float wideSkillRangeStopMoveFactor = 0.9f;
    public float escapeRangeStopMoveFactor = 1.1f;

    public float damageCoefficientAlpha = 1000f;//ダメージ係数の計算式に使う定数
    public float damageCoefficientBeta = 0.93f;//ダメージ係数の計算式が入る定数

    public bool enableFastBack = true;//お尻を着いたら即起き上がる
    public float fastBackGapMin = 1f;//回避行動が始まってから、分岐をチェックするまでの最小時間
    public float fastBackGapMax = 2f;//回避行動が始まってから、分岐をチェックするまでの最大限の時間
    public float fastBackMaxMultiple = 2f;//回避行動が始まってから、分岐をチェックするまでの時間。設定から決まる時間に乗算される
    public float continuePowerupDuration = 15f;//アタックパワーアップを与え続ける時間設定に使われる
    public float continuePowerupAttackMultiple = 1.2f;//アタックパワーアップを与え続ける際の倍率。攻撃値の計算のとき乗算する。設定されていなければ計算に使われない

    public float wallColisionEpsilon = 0.1f;
    public float groundColisionEpsilon = 0.1f;

    public float velocityEpsilon = 0.0000000001f;

    /// <summary>
    /// The threshold is a combo count (default 250); the alpha, beta and exponent values are given
    /// no meaning within this class.
    /// </summary>
    public int comboFactorThreshold = 250; // コンボ係数が乗算され始めるコンボ数
    public float comboFactorCoefficientAlpha = 0.018f;
    public float comboFactorCoefficientBeta = 0.01f;
    public float comboFactorExponent = 2f;
}
