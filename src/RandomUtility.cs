using UnityEngine;

public static class RandomUtility
{
	// probability is a rate from 0 to 1.
	public static bool IsHitPercent(double probability)
	{
		return Random.value < probability;
	}

	// Picks an index with a chance proportional to its weight.
	public static int RandomIndexUsingWeight(int[] weights)
	{
		int total = 0;
		foreach (int w in weights) total += w;
		int hit = Random.Range(0, total);
		for (int i = 0; i < weights.Length; i++)
		{
			if (hit < weights[i]) return i;
			hit -= weights[i];
		}
		return weights.Length - 1;
	}
}
