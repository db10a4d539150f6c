/*
 * Holds long battle ids, a finish time string and a remaining count.
 */
using UnityEngine;

public class PendingBattleModel : ScriptableObject
{
	public long battleId;
	public string finishTime;
	public long pendingBattleId;
	public int remainCount;
}
