/*
 * Response carrying one PendingBattleModel in pendingBattle.
 */
using UniLinq;
using UnityEngine;


public  class PendingBattleRes : BaseMsgPackDataRes
{
	public PendingBattleModel pendingBattle;
}
