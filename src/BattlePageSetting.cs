/*
 * Root serializable container that holds one settings object per battle area; because it is
 * partial, some of the nested setting classes are declared alongside it in other files.
 * InitStatics copies selected instance values into static arrays so that other code can index them
 * without holding this object. It has to run after the settings are deserialized and before those
 * statics are read, since the arrays stay null until then.
 */
using UnityEngine;
using System;

[System.Serializable]
public partial class BattlePageSetting 
{
    public AISetting AI;
    public DropItemSetting dropItem;
    public ComboSetting combo;
    public SpModeSetting spMode;
    public BadStatusSetting badStatus;
    public StageSetting stage;

    public DamageTextSetting damageText;

    public ShadowSetting shadow;
    public HpBarSetting hpBar;
    public FieldSetting field;

    public TargetUnitSetting targetUnit;

    public ArmorBreakSetting armorBreak;

    public void InitStatics()
    {
        // Eight entries with the three resistance rates at indices 1, 3 and 5, 1 at index 7 and 0
        // elsewhere; with the defaults, index 3 gives 0.3 and index 5 gives 0.5.
        BadStatusSetting.resistanceFactors = new float[]{
            0f, badStatus.weakResistanceRate, 0f, badStatus.middleResistanceRate, 0f, badStatus.strongResistanceRate, 0f, 1
        };
        
        // The order here fixes the index of each type, running from normal at 0 through miss at 8.
        DamageTextSetting.damageTypeSettings = new DamageTypeSetting[]{
            damageText.normal, damageText.heal, damageText.protect, damageText.upDamage, damageText.downDamage,
            damageText.critical, damageText.poison, damageText.curse, damageText.miss
        };
    }

    [Serializable]
    public class BadStatusSetting
    {
        /// <summary>
        /// Shared by every instance and filled only by InitStatics.
        /// </summary>
        public static float[] resistanceFactors;

        public GameObject poisonEffect;
        public GameObject paralysisEffect;
        public GameObject curseEffect;
        public Material petrifactionEffect;
        public GameObject blindnessEffect;
        public GameObject silenceEffect;

        public float poisonEffectiveTime = 13f;
        public float poisonDamageGap = 3f;
        /// <summary>
        /// The Range attributes clamp these values to 0–1 in the inspector only; values assigned in
        /// code are not clamped.
        /// </summary>
        [Range(0f, 1f)] public float poisonDamegeFactor = 0.01f;

        public float paralysisEffectiveTime = 10f;

        public float curseEffectiveTime = 20f;
        [Range(0f, 1f)] public float curseReflectProbability = 0.5f;
        [Range(0f, 1f)] public float curseDamageFactor = 1f;

        public float petrifactionEffectiveTime = 10f;
        public float petrifactionDamageFactor = 1.5f;
        public float petrifactionMassFactor = 2f;

        public float blindnessEffectiveTime = 15f;
        [Range(0f, 1f)] public float blindnessMissProbability = 0.5f;

        public float silenceEffectiveTime = 10f;

        [Range(0f, 1f)] public float weakResistanceRate = 0.1f;
        [Range(0f, 1f)] public float middleResistanceRate = 0.3f;
        [Range(0f, 1f)] public float strongResistanceRate = 0.5f;
    }
}
