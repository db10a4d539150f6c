/*
 * Response whose questFlashBackQuestList field holds one ChapterListModel.
 */
using UniLinq;
using UnityEngine;


public  class QuestFlashBackQuestListRes : BaseMsgPackDataRes
{
	public ChapterListModel questFlashBackQuestList;
}
