/*
 * A partner's user data, uid, friend flag, distance, point value and list of parties.
 */
using UnityEngine;

public class JointPartnerPartyDataModel : ScriptableObject
{
	public bool isFriend;
	public int partnerUid;
	public JointPartyModel[] partyList;
	public int takeBattleGachaPoint;
	public UserDataModel userData;
	public int userDistance;
}
