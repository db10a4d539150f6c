/*
 * Request for the data of a battle about to start. Each Set…Params method chooses a battle type
 * name and its query fields. setParams builds the URL from the base URL, then type, then those
 * fields, each field beginning with an ampersand. On success the reply is read as BattleDataRes
 * and converted to the caller's model type before the callback runs; a null callback is skipped.
 */
using System;
using msgpack;
using UnityEngine;


// 戦闘情報取得
public class BattleGetBattleDataRequest : MsgPackDataAPIRetryable
{
	public BattleGetBattleDataRequest() {}

	public void SetBattleTypeParams(int questId, int questStepId, int partyDataId, string useBoostItemList)
	{
		// useBoostItemList is inserted exactly as given; no encoding happens here.
		setParams("battle", "&quest_id=" + questId + "&quest_step_id=" + questStepId + "&party_data_id=" + partyDataId + "&use_boost_item_list=" + useBoostItemList);
	}

	public void SetMassTypeParams(int massId, int partyDataId, string useBoostItemList)
	{
		setParams("mass", "&mass_id=" + massId + "&party_data_id=" + partyDataId + "&use_boost_item_list=" + useBoostItemList);
	}

	public void SetDayQuestTypeParams(int dayQuestId, int dayQuestDifficulty, int partyDataId, string useBoostItemList)
	{
		setParams("day_quest", "&day_quest_id=" + dayQuestId + "&day_quest_difficulty=" + dayQuestDifficulty + "&party_data_id=" + partyDataId + "&use_boost_item_list=" + useBoostItemList);
	}

	public void SetCompetitionTypeParams(int partyDataId, int competitionQuestId, string useBoostItemList)
	{
		setParams("competition", "&competition_quest_id=" + competitionQuestId + "&party_data_id=" + partyDataId + "&use_boost_item_list=" + useBoostItemList);
	}

	public void SetJointTypeParams(int jointQuestId, int partnerUid1, int partnerUid2)
	{
		// The joint type sends two partner UIDs and no party or boost item list.
		setParams("joint", "&joint_quest_id=" + jointQuestId + "&partner_uid1=" + partnerUid1 + "&partner_uid2=" + partnerUid2);
	}

	public void SetTutorialTypeParams(int questId)
	{
		setParams("tutorial", "&quest_id=" + questId);
	}

	// The battle kind goes first, as in the result request.
	private void setParams(string type, string query)
	{
		// For example, SetTutorialTypeParams(5) produces Url + "?type=tutorial&quest_id=5".
		setUrl(Url + "?type=" + type + query);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<BattleDataRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
