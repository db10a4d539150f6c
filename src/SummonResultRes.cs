/*
 * Response carrying one SummonResultModel in summonResult.
 */
using UniLinq;
using UnityEngine;


public  class SummonResultRes : BaseMsgPackDataRes
{
	public SummonResultModel summonResult;
}
