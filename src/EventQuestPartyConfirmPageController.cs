/*
 * Rebuilds the party confirmation screen each time it is enabled. It clears both unit containers,
 * then adds one unit element for each member of the first party in each of the two partner parties
 * held by the shared BattleSelectedModel, and asks each container's UIGrid to lay them out again.
 * Awake wires the two buttons once: the go button starts the battle scene, and the back button
 * returns to the partner selection page with a fade.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------
// パーティー確認ページコントローラクラス
//------------------------------------------------------------------------
public class EventQuestPartyConfirmPageController : UIControllerBase 
{
	// UI Button
	public GameObject GoBtn; 
	public GameObject BackBtn; 
	
	// パーティーリスト表示
	public GameObject Party1UnitContainer; 
	public GameObject Party2UnitContainer; 
	public GameObject PartyUnitBase; 
	
	//------------------------------------------------------------------------
	// init
	//------------------------------------------------------------------------
	void Awake()                                    		// Use this for initialization
	{
		// GoBtn
		if( GoBtn != null ) 
		{
			RegistUIButton( GoBtn,"OnGoBtnClicked", UIButtonMessage.Trigger.OnClick); 
		}
		// BackBtn
		if( BackBtn != null ) 
		{
			RegistUIButton( BackBtn,"OnBackBtnClicked", UIButtonMessage.Trigger.OnClick); 
		}
	}

	//------------------------------------------------------------------------
	// モデルの初期化
	//------------------------------------------------------------------------
	void OnEnable()
	{
		// 初期化
		DestroyUnitList(Party1UnitContainer); 
		// Clearing first stops repeated enables from stacking duplicate unit rows. Destroy takes
		// effect at the end of the frame, so the old children still exist while the new ones are
		// added.
		DestroyUnitList(Party2UnitContainer); 
		
		// モデルの取得
		BattleSelectedModel selectedModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		// Only partyList[0] is read. An empty partyUnit just leaves the container empty.
		foreach( var unit in selectedModel.jointPartnerParty1.partyList[0].partyUnit )
		{
			GameObject unitBase = NGUITools.AddChild(Party1UnitContainer, PartyUnitBase); 
			JointQuestPartnerPartyUnitBaseController unitController = unitBase.GetComponent<JointQuestPartnerPartyUnitBaseController>(); 
			// The unit is assigned before Init is called, so Init has the unit to display.
			unitController.model = unit; 
			unitController.Init(); 

			unitBase.SetActive(true); 
		}
		// repositionNow makes the grid lay out its children on its next update rather than
		// immediately.
		Party1UnitContainer.GetComponent<UIGrid>().repositionNow = true; 
		
		foreach( var unit in selectedModel.jointPartnerParty2.partyList[0].partyUnit )
		{
			GameObject unitBase = NGUITools.AddChild(Party2UnitContainer, PartyUnitBase); 
			JointQuestPartnerPartyUnitBaseController unitController = unitBase.GetComponent<JointQuestPartnerPartyUnitBaseController>(); 
			unitController.model = unit; 
			unitController.Init(); 

			unitBase.SetActive(true); 
		}
		Party2UnitContainer.GetComponent<UIGrid>().repositionNow = true; 
	}

	//------------------------------------------------------------------------
	// ListContainerの初期化
	//------------------------------------------------------------------------
	void DestroyUnitList(GameObject container)
	{
		// Every child is destroyed, so the container must hold nothing but generated unit rows.
		foreach( Transform t in container.transform )
		{
			UnityEngine.Object.Destroy( t.gameObject ); 
		}
	}
	
	//------------------------------------------------------------------------
	// イベントハンドラ
	//------------------------------------------------------------------------
	void OnGoBtnClicked()    
	{
		// バトルへ
		PageSwitchUtility.GotoBattleScene(); 
	}
	
	void OnBackBtnClicked()    
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage
			( "events/event_quest_partner_select_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, null, null);
	}

}
