/*
 * Response carrying one HomeDataModel in homeData.
 */
using UniLinq;
using UnityEngine;


public  class HomeDataRes : BaseMsgPackDataRes
{
	public HomeDataModel homeData;
}
