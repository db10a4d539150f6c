/*
 * Response carrying an array of SummonFieldSummaryModel in fieldSummaryList.
 */
using UniLinq;
using UnityEngine;


public  class SummonFieldSummaryListRes : BaseMsgPackDataRes
{
	public SummonFieldSummaryModel[] fieldSummaryList;
}
