/*
 * Holds one wave's enemies, plus an optional enemy entry.
 */
using UnityEngine;

public class WaveModel : ScriptableObject
{
	public EnemyModel[] enemy;
	public OptionalEnemy optionalEnemy;
}
