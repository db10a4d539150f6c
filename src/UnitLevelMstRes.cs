/*
 * Response whose unitLevelMst field holds one LevelMstListModel.
 */
using UniLinq;
using UnityEngine;


public  class UnitLevelMstRes : BaseMsgPackDataRes
{
	public LevelMstListModel unitLevelMst;
}
