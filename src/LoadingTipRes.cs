/*
 * Response with an array of LoadingTipMstModel, unlike LoadingTipsRes's single model.
 */
using UniLinq;
using UnityEngine;


public  class LoadingTipRes : BaseMsgPackDataRes
{
	public LoadingTipMstModel[] loadingTips;
}
