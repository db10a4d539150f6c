/*
 * Response carrying one InputSerialCodeResultModel in inputSerialCodeResult.
 */
using UniLinq;
using UnityEngine;


public  class InputSerialCodeRes : BaseMsgPackDataRes
{
	public InputSerialCodeResultModel inputSerialCodeResult;
}
