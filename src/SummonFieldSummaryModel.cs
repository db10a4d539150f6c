/*
 * Holds a summon field's id, image, info text and quest count, plus its state flags.
 */
using UnityEngine;

public class SummonFieldSummaryModel : ScriptableObject
{
	public bool active;
	public bool available;
	public int fieldId;
	public string img;
	public string info;
	public bool isCompetition;
	public bool isEvent;
	public bool isFirst;
	public int questNum;
}
