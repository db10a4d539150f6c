using System;
using UnityEngine;

/// <summary>
/// バトルに出すユニット: プレハブと初期パラメータ
/// </summary>
[Serializable]
public class BattleUnitData
{
	public GameObject prefab;
	public BattleUnitParameter parameter;
}
