using UnityEngine;

/// <summary>
/// GiantBossPartModel
/// </summary>
public class GiantBossPartModel : EnemyModel
{
	/// <summary>
	/// Which part this is.
	/// </summary>
	public int partType;
}
