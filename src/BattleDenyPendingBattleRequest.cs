/*
 * A retryable MsgPack request that adds only a parameterless constructor to its base.
 */
using UnityEngine;


// 仕掛ける相手を変更
public class BattleDenyPendingBattleRequest : MsgPackDataAPIRetryable
{
	public BattleDenyPendingBattleRequest() {}
}
