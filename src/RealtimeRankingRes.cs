/*
 * Response carrying one RealtimeRankingModel in realtimeRanking.
 */
using UniLinq;
using UnityEngine;


public  class RealtimeRankingRes : BaseMsgPackDataRes
{
	public RealtimeRankingModel realtimeRanking;
}
