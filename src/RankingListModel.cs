/*
 * One ranking row with uid, name, image, rank, ranking, score and combo.
 */
using UnityEngine;

public class RankingListModel : ScriptableObject
{
	public int combo;
	public int rank;
	public int ranking;
	public int score;
	public int uid;
	public string unitImg;
	public string userName;
}
