/*
 * Response carrying one StaminaRecRsltModel in staminaRecRslt.
 */
using UniLinq;
using UnityEngine;


public  class StaminaRecRsltRes : BaseMsgPackDataRes
{
	public StaminaRecRsltModel staminaRecRslt;
}
