/*
 * Response carrying one MenuPlayerinfoModel in playerInfo.
 */
using UniLinq;
using UnityEngine;


public  class MenuPlayerinfoRes : BaseMsgPackDataRes
{
	public MenuPlayerinfoModel playerInfo;
}
