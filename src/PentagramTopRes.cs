/*
 * Response carrying one PentagramTopModel in pentagramTop.
 */
using UniLinq;
using UnityEngine;


public  class PentagramTopRes : BaseMsgPackDataRes
{
	public PentagramTopModel pentagramTop;
}
