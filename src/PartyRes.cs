/*
 * Response carrying an array of PartyModel in partyList.
 */
using UniLinq;
using UnityEngine;


public  class PartyRes : BaseMsgPackDataRes
{
	public PartyModel[] partyList;
}
