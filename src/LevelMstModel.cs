using UnityEngine;

/// <summary>
/// Total exp a unit of a level rank needs for a level.
/// </summary>
public class LevelMstModel : ScriptableObject
{
	public int unitLevelRank;
	public int level;
	public int exp;
}
