/*
 * Response carrying one BoostItemInfoDataModel in boostItemInfoData.
 */
using UniLinq;
using UnityEngine;


public  class BoostItemInfoRes : BaseMsgPackDataRes
{
	public BoostItemInfoDataModel boostItemInfoData;
}
