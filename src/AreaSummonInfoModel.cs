/*
 * Data asset that holds an array of summon field summary models.
 */
using UnityEngine;

public class AreaSummonInfoModel : ScriptableObject
{
	public SummonFieldSummaryModel[] fieldSummaryList;
}
