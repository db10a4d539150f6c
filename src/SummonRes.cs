/*
 * Response carrying one SummonModel in summon.
 */
using UniLinq;
using UnityEngine;


public  class SummonRes : BaseMsgPackDataRes
{
	public SummonModel summon;
}
