using UnityEngine;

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

    /// <summary>
    /// Fills the static lookup tables from this instance; must run before anything reads them, and
    /// again if the settings change.
    /// </summary>
    public void InitStatics()
    {
        // Indexed by resistance level; odd slots hold weak, middle and strong rates, the last 1,
        // even slots 0.
        BadStatusSetting.resistanceFactors = new float[]{
            0f, badStatus.weakResistanceRate, 0f, badStatus.middleResistanceRate, 0f, badStatus.strongResistanceRate, 0f, 1
        };
        
        // Order here defines the index for each damage type; adding a type means keeping this list
        // in the same order as its index.
        DamageTextSetting.damageTypeSettings = new DamageTypeSetting[]{
            damageText.normal, damageText.heal, damageText.protect, damageText.upDamage, damageText.downDamage,
            damageText.critical, damageText.poison, damageText.curse, damageText.miss
        };
    }
}
