/*
 * Response carrying one CompetitionTopModel in competitionTopList.
 */
using UniLinq;
using UnityEngine;


public  class CompetitionTopListRes : BaseMsgPackDataRes
{
	public CompetitionTopModel competitionTopList;
}
