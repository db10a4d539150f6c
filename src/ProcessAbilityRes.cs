/*
 * Response carrying one UserAbilityDetailModel in abilityDetail.
 */
using UniLinq;
using UnityEngine;


public  class ProcessAbilityRes : BaseMsgPackDataRes
{
	public UserAbilityDetailModel abilityDetail;
}
