/*
 * Response carrying one UnitListModel in unitList.
 */
using UniLinq;
using UnityEngine;


public  class UnitListRes : BaseMsgPackDataRes
{
	public UnitListModel unitList;
}
