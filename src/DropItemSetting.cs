/*
 * Serializable settings for item drops: probabilities and recovery factors for power, all-power,
 * fever and HP items, drop motion values and the item prefabs. The Range attributes clamp the
 * probabilities to 0–1 in the inspector only.
 */
using System;
using UnityEngine;

[Serializable]
public class DropItemSetting
{
    [Range(0f, 1f)] public float
        powerItemDropProbability = 0.15f; //アイテムが何%の確率でパワーアップアイテムとなるか、0で0% 1で100%

    /// <summary>
    /// At the default of 0.3, a 10-combo chain gives 3 when multiplied by this factor.
    /// </summary>
    public float powerItemDropComboFactor = 0.3f;          //何コンボにつき、アイテムをドロップするか
    [Range(0f, 1f)] public float powerItemRecoveryFactor = 0.1f; //パワーが何%回復するか　0で0% 1で100%

    /// <summary>
    /// Drops are capped at 5 by default; the decrease factor below has its own comment covering the
    /// case past this cap.
    /// </summary>
    public int powerItemDropMax = 5;            //最大ドロップ数

    [Range(0f, 1f)] public float powerItemRecoveryDecreaseFactor = 0.9f; //ドロップアイテム数が上限を超えた時に与える影響の係数

    [Range(0f, 1f)] public float
        allPowerItemDropProbability = 0.01f; //アイテムがオールパワーになる確率。powerItemDropProbabilityとは別パターン抽選する

    [Range(0f, 1f)] public float feverTimeItemDropProbability = 0f;        //敵がフィーバータイムになるドロップ確率

    [Range(0f, 1f)] public float hpItemDropProbability = 0.1f; //体力回復のアイテムを落とす確率
    [Range(0f, 1f)] public float hpItemRecoveryFactor = 0.1f;  //体力回復アイテムが何%回復するか

    /// <summary>
    /// Motion values for a dropped item; the start delay defaults to 1 second.
    /// </summary>
    public float moveAcceleration = 15;
    public float initialVelocity = 1.5f;  //ドロップアイテムの初速
    public float dropDecreaseVelocityRate = 1f;
    public float delayTime = 1f;          //ドロップの開始時間
    public bool useLookAt = true;         //ドロップアイテムをカメラにルックアットさせるかどうか

    public GameObject powerNormalItemPrefab;

    public GameObject powerCompleteItemPrefab;
    public GameObject hpItemPrefab;
    public GameObject feverTimeItemPrefab;

    public GameObject recoveryEffect;
    public GameObject killRewardItemPrefab;
    public GameObject getItemEffect;   //アイテム取得した時に自キャラが表示するエフェクト
}
