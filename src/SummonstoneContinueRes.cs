/*
 * Response carrying one SummonstoneContinueModel in summonstoneContinue.
 */
using UniLinq;
using UnityEngine;


public  class SummonstoneContinueRes : BaseMsgPackDataRes
{
	public SummonstoneContinueModel summonstoneContinue;
}
