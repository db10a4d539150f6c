/*
 * Request that appends the quest, quest step and party IDs as query parameters to its base URL.
 */
using System;
using msgpack;
using UnityEngine;


// 戦闘開始可否確認
public class BattleCanPlayBattleRequest : MsgPackDataAPIRetryable
{
	public BattleCanPlayBattleRequest() {}

	public void SetIds(int questId, int questStepId, int partyDataId)
	{
		setUrl(Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId + "&party_data_id=" + partyDataId);
	}
}
