/*
 * Response carrying an array of JointPartnerPartyDataModel in jointPartyList.
 */
using UniLinq;
using UnityEngine;


public  class JointPartnerPartyRes : BaseMsgPackDataRes
{
	public JointPartnerPartyDataModel[] jointPartyList;
}
