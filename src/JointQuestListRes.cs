/*
 * Response carrying an array of JointQuestDataModel in jointQuestList.
 */
using UniLinq;
using UnityEngine;


public  class JointQuestListRes : BaseMsgPackDataRes
{
	public JointQuestDataModel[] jointQuestList;
}
