/*
 * Three arrays: user ability details, attribute details and limit rings.
 */
using UnityEngine;

public class PentagramTopModel : ScriptableObject
{
	public UserAbilityDetailModel[] userAbilityDetailList;
	public UserAttributeDetailModel[] userAttributeData;
	public UserLimitRingModel[] userLimitRingList;
}
