/*
 * Response carrying one UnitExpRsltModel in unitExpRslt.
 */
using UniLinq;
using UnityEngine;


public  class UnitExpRsltRes : BaseMsgPackDataRes
{
	public UnitExpRsltModel unitExpRslt;
}
