/*
 * Response carrying an array of PartnerDataModel in partnerList.
 */
using UniLinq;
using UnityEngine;


public  class PartnerListRes : BaseMsgPackDataRes
{
	public PartnerDataModel[] partnerList;
}
