/*
 * Response whose pendingBattle field holds StartPendingBattleModel, unlike PendingBattleRes's
 * same-named field.
 */
using UniLinq;
using UnityEngine;


public  class StartPendingBattleRes : BaseMsgPackDataRes
{
	public StartPendingBattleModel pendingBattle;
}
