/*
 * Response carrying one LimitBreakResultModel in limitBreak.
 */
using UniLinq;
using UnityEngine;


public  class LimitBreakRes : BaseMsgPackDataRes
{
	public LimitBreakResultModel limitBreak;
}
