/*
 * Serializable settings for the armour-break presentation: effect and sprite prefabs, an
 * inspector-clamped recovery factor, motion time scale, shake magnitude and cutin time.
 */
using UnityEngine;

[System.Serializable]
public class ArmorBreakSetting
{
    public GameObject breakEffectPrefab;//アーマー破壊のエフェクト
    public GameObject breakSpritePrefab;//アーマー破壊のスプライト
    [Range(0f, 1f)]public float recoveryFactorInUltraSkill = 0.5f;
    public float breakMotionTimeScale = 0.3f;
    public float shakeMagnitude = 0.03f;
    public float cutinDisplayTime = 2f;//アーマー破壊時のカットイン
}
