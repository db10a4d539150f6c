/*
 * Response whose single, capitalized field CompetitionInformation holds a
 * CompetitionHomeRankingModel.
 */
using UniLinq;
using UnityEngine;


public  class CompetitionInfoRes : BaseMsgPackDataRes
{
	public CompetitionHomeRankingModel CompetitionInformation;
}
