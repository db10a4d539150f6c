/*
 * Response whose presentIndex field holds one PresentBoxTopModel.
 */
using UniLinq;
using UnityEngine;


public  class PresentBoxTopRes : BaseMsgPackDataRes
{
	public PresentBoxTopModel presentIndex;
}
