/*
 * Serializable values for drop probabilities, recovery factors and combo time limits, with no
 * defaults and no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class BattlePageRuntimeSetting
{
    public float powerItemDropProbability;
    public float powerItemRecoveryFactor;
    public float allPowerItemDropProbability;
    public float feverTimeProbability;
    public float hpItemDropProbability;
    public float hpItemRecoveryFactor;

    public float comboLimitTimeOnGround;
    public float comboLimitTimeInAir;
}
