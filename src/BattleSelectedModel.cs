/*
 * Carries the selections for an upcoming battle (quest, step, party, location ids, joint partners,
 * conversation state and flags) as a single model stored in the DataBase singleton.
 */
using UnityEngine;
using Master;

public class BattleSelectedModel : ScriptableObject{
	public enum ConversationState{
		Before,
		After,
	}

	public BattleType battleType;
	public int questId;
	public int questStepId;
	public int questStepStatus;
	public int partyDataId;
	public int fieldId;
	public int worldId;
	public int areaId;
	public int massId;
	public string areaName;

	public ConversationState conversationState = ConversationState.Before;
	public int jointQuestId;

	public JointPartnerPartyDataModel jointPartnerParty1;
	public JointPartnerPartyDataModel jointPartnerParty2;

	public bool IsReturn = false;

	public QuestStepDataModel stapData;

    public int selectedIndex = 0;

	public bool IsBanner = false;
	public bool IsPendingBattle = false;
	public string UseBoostItemList;

	/// <summary>
	/// Creates and stores an instance only when the DataBase has none, then reads it back, so every
	/// caller shares the instance the DataBase holds.
	/// </summary>
	public static BattleSelectedModel Get(){
		var instance = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if(instance == null){
			instance = BattleSelectedModel.CreateInstance<BattleSelectedModel>();
			Singleton<DataBase>.Instance.SetModel(instance);
			instance = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		}
		return instance;
	}
}
