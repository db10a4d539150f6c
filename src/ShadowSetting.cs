/*
 * Serializable shadow sprite and a scale factor that defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class ShadowSetting
{
    public Sprite unitShadow;
   
    public float scaleFactor = 1f;

}
