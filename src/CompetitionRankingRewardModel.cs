/*
 * A reward for a rank, with its icon key, item id, type, quantity, image and name.
 */
using UnityEngine;

public class CompetitionRankingRewardModel : ScriptableObject
{
	public int dataId;
	public int dataType;
	public int quantity;
	public int rank;
	public int rankIconKey;
	public string unitImg;
	public string name;
}
