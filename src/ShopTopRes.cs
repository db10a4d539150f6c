/*
 * Response carrying one ShopTopModel in shopTop.
 */
using UniLinq;
using UnityEngine;


public  class ShopTopRes : BaseMsgPackDataRes
{
	public ShopTopModel shopTop;
}
