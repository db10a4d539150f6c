/*
 * Response carrying one UnitSimpleModel in unit.
 */
using UniLinq;
using UnityEngine;


public  class EntireUnitRes : BaseMsgPackDataRes
{
	public UnitSimpleModel unit;
}
