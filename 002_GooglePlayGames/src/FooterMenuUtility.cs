using UnityEngine;

/// <summary>
/// Enum values are implicitly sequential from Home = 0, so inserting a member shifts every later
/// value; append new types to keep stored or serialized values stable.
/// </summary>
public struct FooterMenuUtility
{
	public enum FooterType
	{
		// root
		Home	= 0,
		Quest,
		Unit,
		Summon,
		Shop,
		Other,
		// quest submenu
		QuestStory,
		QuestArea,
		QuestDaily,
		QuestCompetition,
		// unit submenu
		UnitComposition,
		UnitEnhancement,
		// summon submenu
		SummonCard,
		SummonMonthly,
		SummonCharacter,
		// other submenu
		OtherUserInfo,
		OtherGuide,
		OtherMission,
		OtherItem,
		OtherHelp,
		OtherGift,
		OtherSetting,
		OtherPictorial,
		OtherSerial,
		OtherInvite,
		OtherFriend,
		OtherCredit
	};
}
