/*
 * Response carrying an array of FieldSummaryModel in fieldSummaryList.
 */
using UniLinq;
using UnityEngine;


public  class FieldSummaryListRes : BaseMsgPackDataRes
{
	public FieldSummaryModel[] fieldSummaryList;
}
