/*
 * Response carrying one MassRewardModel in massReward.
 */
using UniLinq;
using UnityEngine;


public  class MassRewardRes : BaseMsgPackDataRes
{
	public MassRewardModel massReward;
}
