/*
 * Response with two MissionListModel lists, top and history, plus reward receive data.
 */
using UniLinq;
using UnityEngine;


public  class MissionDataRes : BaseMsgPackDataRes
{
	public MissionListModel topData;
	public MissionListModel historyData;
	public MissionRewardReceiveModel rewardReceiveData;
}
