using UnityEngine;

public class UnitUnionMstModel : ScriptableObject
{

	public GrowupValueModel growupValue;
	public float consumeGrowthPtFactor;
	// indexed by rarity
	public int[] limitLevel;
	public int[] unionExp;
	public double[] unionSkillUpProbability;
	// indexed by the average of the two skill levels
	public double[] lvAverageProficiencySubtractionRate;
	public UnitExtendCostMstModel[] extendCostMst;

	public static UnitUnionMstModel Get()
	{
		return Singleton<DataBase>.Instance.GetModel<UnitUnionMstModel>();
	}

	public static float UnionConsumeGrowthPtFactor
	{
		get { return Get().consumeGrowthPtFactor; }
	}

	public static int getLimitLevel(int rarity)
	{
		return At(Get().limitLevel, rarity);
	}

	public static int getUnionExp(int rarity)
	{
		return At(Get().unionExp, rarity);
	}

	public static double getUnionSkillUpProbability(int rarity)
	{
		return At(Get().unionSkillUpProbability, rarity);
	}

	/// <summary>
	/// Skill-up rate factor for a base unit whose two skills stand at these levels.
	/// </summary>
	public static double getLvAverageProficiencySubtractionRate(int superSkillLevel, int esotericSkillLevel)
	{
		return At(Get().lvAverageProficiencySubtractionRate, (superSkillLevel + esotericSkillLevel) / 2);
	}

	/// <summary>
	/// Exp the status needs to go from the level to the next one (0 past the table).
	/// </summary>
	public static int getNextLvExp(UnitExtendCostMstModel.TYPE type, int level)
	{
		UnitExtendCostMstModel[] costs = Get().extendCostMst;
		if (costs != null)
			foreach (UnitExtendCostMstModel c in costs)
				if (c.type == type && c.level == level + 1) return c.exp;
		return 0;
	}

	static T At<T>(T[] table, int index)
	{
		return table == null || table.Length == 0 ? default(T) : table[Mathf.Clamp(index, 0, table.Length - 1)];
	}
}
