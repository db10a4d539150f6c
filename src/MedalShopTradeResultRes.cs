/*
 * Response carrying one MedalShopTradeResultModel in medalShopTradeResult.
 */
using UniLinq;
using UnityEngine;


public  class MedalShopTradeResultRes : BaseMsgPackDataRes
{
	public MedalShopTradeResultModel medalShopTradeResult;
}
