/*
 * Holds the footer state shared across pages as a single object kept in the DataBase singleton.
 * FooterMenuUtility writes it on page changes and tutorial steps and reads it when it builds the
 * footer.
 */
using UnityEngine;

public class FooterMenuRuntimeModel : ScriptableObject
{
	#region field
	public string PageName;
	/// <summary>
	/// The layer last stored by SetFooterMenuLayer, which every SetFooterMenu applies again.
	/// </summary>
	public int FooterLayer = 0;
	/// <summary>
	/// When SetFooterMenu runs, IsFooterMenu shows the bottom buttons, IsFooterOpenButton shows the
	/// open button and IsFooterSubMenu opens the footer. While IsFooterDisable is true,
	/// SetFooterMenu does nothing.
	/// </summary>
	public bool IsFooterMenu = false;
	public bool IsFooterSubMenu = false;
	public bool IsFooterOpenButton = false;
	public bool IsFooterDisable = false;
	public bool DispFooterMenu = false;
	public bool DispFooterSubMenu = false;
	public bool DispHomePageButton = false;
	/// <summary>
	/// Page changes store the aliases TypeHome to TypeOther here, and these equal Home to Other.
	/// </summary>
	public FooterMenuUtility.FooterType DefaultType = FooterMenuUtility.FooterType.Home;
	public FooterMenuUtility.FooterType CurrentType = FooterMenuUtility.FooterType.Home;

	#region リリース対象外フッター項目設定
	// footer button
	public bool FooterOpenButton   = true;
	/// <summary>
	/// On every page change setTutorial gives these per-button flags, FooterOpenButton included,
	/// one shared value: all true or all false.
	/// </summary>
	public bool FooterCloseButton  = true;
	public bool HomeButton	       = true;
	public bool QuestButton	       = true;
	public bool UnitButton	       = true;
	public bool SummonButton       = true;
	public bool ShopButton	       = true;
	public bool OtherButton	       = true;

	// footer sub button
	public bool QuestSubMenuStoryButton	    = true;
	public bool QuestSubMenuDailyButton     = true;
	public bool QuestSubMenuCompetitionButton   = true;
	public bool QuestSubMenuAreaButton = true;
	public bool UnitSubMenuCompositionButton= true;
	public bool UnitSubMenuEnhancementButton= true;
	public bool UnitSubMenuUnionButton	    = true;
	public bool UnitSubMenuEvolutionButton  = true;
	public bool UnitSubMenuSaleButton	    = true;
	public bool UnitSubMenuUnitListButton  = true;
	public bool OtherSubMenuUserInfoButton	= true;
	public bool OtherSubMenuGuideButton	    = true;
	public bool OtherSubMenuItemButton	    = true;
	public bool OtherSubMenuDataTransferButton = true;
	public bool OtherSubMenuStoryButton	    = true;
	public bool OtherSubMenuHelpButton	    = true;
	public bool OtherSubMenuMissionButton	= true;
	public bool OtherSubMenuSoundButton 	= true;
	public bool OtherSubMenuPictorialButton = true;
	public bool OtherSubMenuSerialButton 	= true;
	public bool OtherSubMenuInviteButton 	= true;
	public bool OtherSubMenuFriendButton 	= true;
	public bool OtherSubMenuAgreementButton	= true;
	public bool OtherSubMenuCreditButton  = true;
	#endregion
	#endregion

	public static FooterMenuRuntimeModel Get()
	{
		// A missing model is created, stored and then read back, so the caller gets the instance
		// the DataBase holds.
		FooterMenuRuntimeModel instance =
			Singleton<DataBase>.Instance.GetModel<FooterMenuRuntimeModel>();

		if (instance == null)
		{
			instance = ScriptableObject.CreateInstance<FooterMenuRuntimeModel>();
			Singleton<DataBase>.Instance.SetModel<FooterMenuRuntimeModel>(instance);
			instance = Singleton<DataBase>.Instance.GetModel<FooterMenuRuntimeModel>();
		}

		return instance;
	}
}
