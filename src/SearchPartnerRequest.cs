/*
 * Picks partners through one of four query forms appended to the URL, then converts a
 * PartnerListRes for a non-null handler.
 */
using System;
using msgpack;
using UnityEngine;


// 助っ人検索
public class SearchPartnerRequest : MsgPackDataAPIRetryable
{
	public SearchPartnerRequest() {}

	public void SetQuestId(int questId, int questStepId)
	{
		// Each setter appends to the current Url, so use only one per request, since two would
		// leave two query strings joined together.
		setUrl(Url + "?quest_id=" + questId + "&quest_step_id=" + questStepId);
	}

	public void SetMassId(int massId)
	{
		setUrl(Url + "?mass_id=" + massId);
	}

	public void SetDayQuestId(int dayQuestId, int dayQuestDifficulty)
	{
		setUrl(Url + "?day_quest_id=" + dayQuestId + "&day_quest_difficulty=" + dayQuestDifficulty);
	}

	public void SetCompetitionQuestId(int competitionQuestId)
	{
		setUrl(Url + "?competition_quest_id=" + competitionQuestId);
	}

	public override void SetOnSuccessEvent<M>(Action<M> onSuccess)
	{
		setSuccessEvent<PartnerListRes>(res => { if (onSuccess != null) onSuccess(res.convert<M>(onSuccess.Method)); });
	}
}
