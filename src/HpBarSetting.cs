/*
 * Serializable HP bar prefabs and per-attribute display settings for bar color and side icons,
 * along with the tween time for HP changes.
 */
using UnityEngine;

[System.Serializable]
public class HpBarAttributeSetting
{
    public Color color; //体力バーの色
    public string colorIconSpriteName; //体力バー横の色アイコンの更新に使う画像の名前
    public string markIconSpriteName;  //体力バー横の特性アイコンの更新に使う画像の名前
}

[System.Serializable]
public class HpBarSetting
{
    public GameObject hpBarPrefab;
    public GameObject bossPartHpBarPrefab;

    /// <summary>
    /// There is one entry for no attribute and one for each of the five basic attributes.
    /// </summary>
    public HpBarAttributeSetting none;
    public HpBarAttributeSetting fire;
    public HpBarAttributeSetting water;
    public HpBarAttributeSetting wind;
    public HpBarAttributeSetting light;
    public HpBarAttributeSetting dark;

    /// <summary>
    /// The upper variants repeat the five attributes in the same order with separate styling.
    /// </summary>
    public HpBarAttributeSetting upperFire;
    public HpBarAttributeSetting upperWater;
    public HpBarAttributeSetting upperWind;
    public HpBarAttributeSetting upperLight;
    public HpBarAttributeSetting upperDark;

    public float hpTweenTime = 0.5f;
}
