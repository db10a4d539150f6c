/*
 * Queues the page's textures and the home BGM bundle, then a user request plus one quest-list
 * request. The quest-list request is picked from BattleSelectedModel's battle type, read when the
 * connection starts. Each callback stores its response in the DataBase only when the header
 * reports success. On failure it logs the status and message, and the model stored earlier stays
 * untouched.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the event quest detail page: the user and, by the selected battle type, the joint or
/// the competition quest list, whose first entry the page shows.
/// </summary>
public class EventQuestDetailPagePretask : ConnectionTask
{
	public EventQuestDetailPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		// Each texture list is grouped under the key given first: four sheets under atlas, one
		// background and one footer image.
		AddTextureList("atlas", new List<string> { "Event_Quest_Page.png", "Item_Img.png", "bottom_menu_parts.png", "Quest_Selection_Page.png" });
		AddTextureList("event_quest_parts", new List<string> { "bg.jpg" });
		AddTextureList("area_page", new List<string> { "bg_footer.png" });
		AddAssetbundleList("bgm", new List<string> { "bgm_home" }, false, false);

		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUser));
		// Only JOINT picks the joint list; every other battle type takes the competition request,
		// not just competition itself.
		if (BattleSelectedModel.Get().battleType == BattleType.JOINT) {
			AddApiRequest(MsgPackDataAPI.CreateConnection<JointQuestListRes>("/joint/get_joint_quest", OnReceiveJointQuestList));
		} else {
			AddApiRequest(MsgPackDataAPI.CreateConnection<CompetitionQuestListRes>("/competition/get_competition_quest", OnReceiveCompetitionQuestList));
		}
	}

	private void OnReceiveUser(UserDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveJointQuestList(JointQuestListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<JointQuestDataModel[]>(res.jointQuestList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveCompetitionQuestList(CompetitionQuestListRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<CompetitionQuestDataModel[]>(res.competitionQuestList);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
