/*
 * Response carrying one UnitUnionResultModel in union.
 */
using UniLinq;
using UnityEngine;


public  class UnitUnionRes : BaseMsgPackDataRes
{
	public UnitUnionResultModel union;
}
