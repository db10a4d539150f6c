/*
 * Response carrying an array of JointPartyModel in partyList.
 */
using UniLinq;
using UnityEngine;


public  class JointPartyRes : BaseMsgPackDataRes
{
	public JointPartyModel[] partyList;
}
