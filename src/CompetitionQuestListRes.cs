/*
 * Response carrying an array of CompetitionQuestDataModel in competitionQuestList.
 */
using UniLinq;
using UnityEngine;


public  class CompetitionQuestListRes : BaseMsgPackDataRes
{
	public CompetitionQuestDataModel[] competitionQuestList;
}
