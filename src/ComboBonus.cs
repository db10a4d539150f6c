/*
 * Serializable pair of a combo count threshold and the number of drops it grants.
 */
using UnityEngine;

[System.Serializable]
public class ComboBonus
{
    public int comboCount;//何コンボを超えたとき

    public int dropCount;//ドロップ数
}
