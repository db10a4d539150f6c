/*
 * Serializable style for one damage type: color, font scale, icon name and sound.
 */
using UnityEngine;

[System.Serializable]
public class DamageTypeSetting
{
    public Color color;

    public float fontScale;

    public string iconName;
    public AudioClip se;
}
