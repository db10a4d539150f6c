using UnityEngine;

/// <summary>
/// 戦闘演出に使う変数群
/// </summary>
public class BattleSettingModel : ScriptableObject
{
    /// <summary>
    /// ダメージ計算式の𝛼次式の係数
    /// </summary>
    public double damageCoefficientAlpha;

    /// <summary>
    /// ダメージ計算式のβ次式の係数
    /// </summary>
    public double damageCoefficientBeta;

    /// <summary>
    /// 属性一致で相手の属性が不利の場合のダメージアップ倍率
    /// </summary>
    public double attributeUpFactor;

    /// <summary>
    /// 属性一致で相手の属性が有利な場合のダメージダウン倍率
    /// </summary>
    public double attributeDownFactor;

    /// <summary>
    /// 属性不一致で相手の属性が有利な場合のダメージアップ倍率
    /// </summary>
    public double attributeUpperUpFactor;

    /// <summary>
    /// 属性不一致で相手の属性が不利な場合のダメージダウン倍率
    /// </summary>
    public double attributeUpperDownFactor;

    /// <summary>
    /// 属性不一致で相手の属性が同属性の場合のダメージアップ倍率
    /// </summary>
    public double attributeSameTypeUpFactor;

    /// <summary>
    /// 属性不一致で相手の属性が同属性の場合のダメージダウン倍率
    /// </summary>
    public double attributeSameTypeDownFactor;

    /// <summary>
    /// 敵の攻撃力の倍率
    /// </summary>
    public double attackDamageFactor;

    /// <summary>
    /// 味方の防御力の倍率
    /// </summary>
    public double defendDamageFactor;

    /// <summary>
    /// ダメージ計算した結果が-（マイナス）だったときのダメージ数値
    /// </summary>
    public int damageMinWhenValueIsMinus;

    /// <summary>
    /// ダメージ計算した結果が-（マイナス）だったときのダメージ数値
    /// </summary>
    public int damageMaxWhenValueIsMinus;

    /// <summary>
    /// ダメージがランダムに変化する比率
    /// (1 - この値)〜(1 + この係数)の範囲でランダムなダメージが計算される
    /// </summary>
    public double randomFactorFrom;
    /// <summary>
    /// The upper bound of the random damage range; randomFactorFrom is the lower bound.
    /// </summary>
    public double randomFactorTo;

    /// <summary>
    /// 通常攻撃のダメージ計算に掛ける基加算倍率
    /// （ダメージ調整用）
    /// </summary>
    public double baseDamageFactor;

    /// <summary>
    /// 会心の一撃時に乗算するダメージ倍率
    /// </summary>
    public double criticalDamageFactor;

    /// <summary>
    /// 通常攻撃のダメージ計算に加算するコンボ数の閾値
    /// </summary>
    public int comboFactorThreshold;

    /// <summary>
    /// 通常攻撃のダメージ計算に加算するコンボ数の𝛼次式の係数
    /// </summary>
    public double comboFactorCoefficientAlpha;

    /// <summary>
    /// 通常攻撃のダメージ計算に加算するコンボ数のβ次式の係数
    /// </summary>
    public double comboFactorCoefficientBeta;

    /// <summary>
    /// 通常攻撃のダメージ計算に加算するコンボ数のべき乗指数
    /// </summary>
    public double comboFactorExponent;
}
