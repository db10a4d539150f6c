/*
 * Response carrying one UnitSellResultModel in sellUnit.
 */
using UniLinq;
using UnityEngine;


public  class UnitSellResultRes : BaseMsgPackDataRes
{
	public UnitSellResultModel sellUnit;
}
