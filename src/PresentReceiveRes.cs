/*
 * Response carrying one PresentReceiveListModel in presentReceive.
 */
using UniLinq;
using UnityEngine;


public  class PresentReceiveRes : BaseMsgPackDataRes
{
	public PresentReceiveListModel presentReceive;
}
