/*
 * Response carrying one SerifListModel, the same type TutorialSerifListRes uses.
 */
using UniLinq;
using UnityEngine;


public  class SerifListRes : BaseMsgPackDataRes
{
	public SerifListModel serifList;
}
