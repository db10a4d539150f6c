/*
 * Response with one LoadingTipsModel, unlike LoadingTipRes's array of entries.
 */
using UniLinq;
using UnityEngine;


public  class LoadingTipsRes : BaseMsgPackDataRes
{
	public LoadingTipsModel loadingTips;
}
