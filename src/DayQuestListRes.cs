/*
 * Response carrying an array of DayQuestDataModel in dayQuestList.
 */
using UniLinq;
using UnityEngine;


public  class DayQuestListRes : BaseMsgPackDataRes
{
	public DayQuestDataModel[] dayQuestList;
}
