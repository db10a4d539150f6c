/*
 * Response carrying one BattleEffectModel with the battle's scores, experience and rewards.
 */
using UniLinq;
using UnityEngine;


public  class BattleEffectRes : BaseMsgPackDataRes
{
	public BattleEffectModel battleEffect;
}
