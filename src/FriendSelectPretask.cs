/*
 * Prepares partner selection before a battle by queuing the friend atlases. Unless noServer is
 * set, it then requests partner candidates and loading tips for the battle chosen in
 * BattleSelectedModel. The partner request is given ids that depend on the battle type. Its error
 * handler either notifies the quest selection page or stores an error model, again depending on
 * that type. Both success callbacks queue textures: partner leader icons and the tip image.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSelectPretask : ConnectionTask {

	private bool noServer;
	public FriendSelectPretask(bool noServer = false) {
		this.noServer = noServer;
	}

	public override void OnStartConnection()
	{
		// atlas
		{
			var atlasList = new List<string> {
				"Friend_Page.png",
				"unit_base.png"
			};
			AddTextureList("atlas", atlasList);
		}
		// With noServer, only the atlas is queued and no partner or tip data is requested.
		if(noServer) return;

		var battleSelectedModel = BattleSelectedModel.Get();

		//Partner
		Singleton<DataBase>.Instance.DeleteModel<PartnerDataModel[]> ();
		// The stored partner array is deleted just above, so candidates from an earlier battle are
		// not left in the DataBase.
		var partnerReq = this.GetData<SearchPartnerRequest, PartnerDataModel[]>(this.onReceivePartnerInfo);
		partnerReq.SetOnError(onErrorPartnerInfo);

        var battleType = battleSelectedModel.battleType;
        // Quest and day quest battles pass the quest and step ids, mass mode passes only the mass
        // id, and competition passes only the quest id. Any other type logs a warning and leaves
        // the request without an id.
        switch (battleType)
        {
            case BattleType.Quest:
                partnerReq.SetQuestId(battleSelectedModel.questId, battleSelectedModel.questStepId);
                break;

            case BattleType.Massmode:
                partnerReq.SetMassId(battleSelectedModel.massId);
                break;

            case BattleType.DayQuest:
                partnerReq.SetDayQuestId(battleSelectedModel.questId, battleSelectedModel.questStepId);
                break;

            case BattleType.Competition:
                partnerReq.SetCompetitionQuestId(battleSelectedModel.questId);
                break;

            default:
                Debug.LogWarning("unsupported battle type: " + battleType);
                break;
        }

		// Any stored tips model is deleted before the new request. That request takes the battle
		// type, quest id and step id.
		if(Singleton<DataBase>.Instance.GetModel<LoadingTipsModel>())
			Singleton<DataBase>.Instance.DeleteModel<LoadingTipsModel>();
		this.GetData<LoadingTipsRequest, LoadingTipsModel>(this.onFinishTipsRequest).SetParam(
			battleSelectedModel.battleType, 
			battleSelectedModel.questId, 
			battleSelectedModel.questStepId);
	}
	private void onReceivePartnerInfo(PartnerDataModel[] model ){
		
		var imageList = new List<string> ();
		
		foreach (var data in model) {
			imageList.Add(data.leaderUnit.img  + ".png");
		}
		AddTextureList("unit/icon", imageList);
	}
	
	private void onErrorPartnerInfo(MsgPackDataHeader header)
	{
		var selectedModel = BattleSelectedModel.Get();

		//quest
		if(selectedModel.battleType == BattleType.Quest){
			var spageobj = GameObject.Find ("QuestSelectionPageController");
			if(spageobj != null){
				var spage = spageobj.GetComponent<QuestSelectionPageController>();
				spage.OnSubQuestClickError();
			}
		} else if (selectedModel.battleType == BattleType.DayQuest) {
			var model = ScriptableObject.CreateInstance<OnErrorModel>();
			model.header = header;
			model.category = OnErrorModel.ErrorCategory.DayQuest;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel> (model);
		} else if (selectedModel.battleType == BattleType.Competition) {
			var model = ScriptableObject.CreateInstance<OnErrorModel>();
			model.header = header;
			model.category = OnErrorModel.ErrorCategory.Competition;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel> (model);
		}

        Debug.LogWarning("server error: [" + header.status + "]" + header.errorMessage);
	}
	
	private void onFinishTipsRequest(LoadingTipsModel model)
	{
		var imageList = new List<string> ();
		// Tip images are .jpg; for example, imageName "tips_03" loads "tips_03.jpg" from
		// "loading/tips".
		imageList.Add(model.imageName + ".jpg");
		AddTextureList("loading/tips", imageList, true);
	}
}
