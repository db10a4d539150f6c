/*
 * Response carrying one MenuDataModel in menuData.
 */
using UniLinq;
using UnityEngine;


public  class MenuIndexRes : BaseMsgPackDataRes
{
	public MenuDataModel menuData;
}
