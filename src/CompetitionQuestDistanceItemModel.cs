/*
 * A distance reward item: its id, type, image and whether it was obtained.
 */
using UnityEngine;

public class CompetitionQuestDistanceItemModel : ScriptableObject
{
	public int itemId;
	public int itemType;
	public string unitImg;
	public bool wasObtained;
}
