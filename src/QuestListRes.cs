/*
 * Response carrying an array of QuestDataModel in questList.
 */
using UniLinq;
using UnityEngine;


public  class QuestListRes : BaseMsgPackDataRes
{
	public QuestDataModel[] questList;
}
