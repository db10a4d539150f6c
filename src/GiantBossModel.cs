/*
 * Giant boss made of an array of EnemyModel-derived parts plus its own drop table.
 */
using UnityEngine;

/// <summary>
/// GiantBossModel
/// </summary>
public class GiantBossModel : ScriptableObject
{
	public GiantBossPartModel[] giantBossPart;
	public DropItemModel[] dropItem;
}
