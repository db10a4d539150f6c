/*
 * Response whose unitData field holds one UnitSimpleModel.
 */
using UniLinq;
using UnityEngine;


public  class UnitDivideExtendPointRes : BaseMsgPackDataRes
{
	public UnitSimpleModel unitData;
}
