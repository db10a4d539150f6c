/*
 * Serializable combo timing settings together with the array of combo bonus thresholds.
 */
using UnityEngine;

[System.Serializable]
public class ComboSetting
{
    public ComboBonus[] comboBonuses;//コンボのボーナス設定

    public float comboLimitTimeOnGround = 1f;//地上時間の制限時間
    public float comboLimitTimeInAir = 2f;//空中時間の制限時間

    public float comboLimitAfterUltraSkill = 2f;//アルティメットスキルを撃った後の残心時間

    public float bonusDropDuration = 1f;//コンボボーナスでドロップが始まるまでの時間
}
