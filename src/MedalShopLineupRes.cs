/*
 * Response carrying one MedalShopLineupAllModel in medalShopLineup.
 */
using UniLinq;
using UnityEngine;


public  class MedalShopLineupRes : BaseMsgPackDataRes
{
	public MedalShopLineupAllModel medalShopLineup;
}
