/*
 * Adds an appear distance and a force-appear flag to BattleUnitData for enemies in the
 * distance-based SP mode.
 */
using System;

/// <summary>
/// SPモード(距離で敵が出現するバトル)の敵
/// </summary>
[Serializable]
public class BattleUnitData_SpEnemy : BattleUnitData
{
	public int appearDistance;//出現する距離
	public bool forceAppear;//他の敵がいても出現する
}
