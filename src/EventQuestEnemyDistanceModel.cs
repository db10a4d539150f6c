/*
 * Holds two enemy arrays, appearEnemy and forceAppearEnemy, as a ScriptableObject asset.
 */
using UnityEngine;

public class EventQuestEnemyDistanceModel : ScriptableObject
{
	public EnemyModel[] appearEnemy;
	public EnemyModel[] forceAppearEnemy;
}
