/*
 * Serializable bundle for an attribute icon and the prefabs of its effects.
 */
using System;
using UnityEngine;

[Serializable]
public class AttributeUI
{
    public GameObject icon;
    public GameObject fullPowerEffectPrefab; //オールパワー時のエフェクト
    public GameObject skillStaterEffectPrefab; //オートスキルが貯まると属性アイコンが光るエフェクト

    /// <summary>
    /// Hidden from the inspector because it holds a runtime instance rather than an asset.
    /// </summary>
    [HideInInspector] public GameObject fullPowerEffect; //オールパワー時のエフェクトのインスタンスを自動格納するために使う

}
