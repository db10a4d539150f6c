/*
 * Response carrying one InviteDataModel in inviteData.
 */
using UniLinq;
using UnityEngine;


public  class InviteDataRes : BaseMsgPackDataRes
{
	public InviteDataModel inviteData;
}
