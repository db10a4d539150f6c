/*
 * Serializable per-type damage text styles, the text prefab and a padding value.
 */
using UnityEngine;

[System.Serializable]
public class DamageTextSetting
{
    /// <summary>
    /// Null until BattlePageSetting.InitStatics fills it with the nine styles below in a fixed
    /// order.
    /// </summary>
    public static DamageTypeSetting[] damageTypeSettings;   

    public GameObject damageTextPrefab;
    public DamageTypeSetting normal;
    public DamageTypeSetting heal;
    public DamageTypeSetting protect;
    public DamageTypeSetting upDamage;
    public DamageTypeSetting downDamage;
    public DamageTypeSetting critical;
    public DamageTypeSetting poison;
    public DamageTypeSetting curse;
    public DamageTypeSetting miss;

    public float padding = 0.2f;
}
