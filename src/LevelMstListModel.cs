using UnityEngine;

public class LevelMstListModel : ScriptableObject
{

	public LevelMstModel[] levelMstList;

	/// <summary>
	/// Total exp a unit of the level rank needs to reach the level (0 when the table lacks it).
	/// </summary>
	public int GetExpByRankLevel(int rank, int level)
	{
		if (levelMstList != null)
			foreach (LevelMstModel m in levelMstList)
				if (m.unitLevelRank == rank && m.level == level) return m.exp;
		return 0;
	}
}
