/*
 * Response carrying one UnitDetailModel in unitDetail.
 */
using UniLinq;
using UnityEngine;


public  class UnitDetailRes : BaseMsgPackDataRes
{
	public UnitDetailModel unitDetail;
}
