/*
 * A reward granted at a distance, with its item id, type, quantity, image, name and obtained flag.
 */
using UnityEngine;

public class CompetitionDistanceRewardModel : ScriptableObject
{
	public int dataId;
	public int dataType;
	public int distance;
	public bool isGet;
	public int quantity;
	public string unitImg;
	public string name;
}
