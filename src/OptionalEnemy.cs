using UnityEngine;

/// <summary>
/// OptionalEnemy
/// </summary>
public class OptionalEnemy : EnemyModel
{
	/// <summary>
	/// Chance that this optional enemy appears.
	/// </summary>
	public int appearProbability;
}
