/*
 * Response carrying an array of SerialEventDataModel in serialEventDataList.
 */
using UniLinq;
using UnityEngine;


public  class SerialEventDataRes : BaseMsgPackDataRes
{
	public SerialEventDataModel[] serialEventDataList;
}
