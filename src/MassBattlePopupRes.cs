/*
 * Response carrying one MassBattlePopupModel in massBattlePopup.
 */
using UniLinq;
using UnityEngine;


public  class MassBattlePopupRes : BaseMsgPackDataRes
{
	public MassBattlePopupModel massBattlePopup;
}
