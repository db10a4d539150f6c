using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Refreshes the chosen daily quest (its id is BattleSelectedModel.questId) and the user, and
/// queues the reward icons of its difficulties.
/// </summary>
public class DailyQuestDatailPagePretask : ConnectionTask
{
	public DailyQuestDatailPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddTextureList("atlas", new List<string> { "Event_Quest_Page.png", "Item_Img.png", "bottom_menu_parts.png", "Quest_Selection_Page.png" });
		AddTextureList("area_page", new List<string> { "bg_footer.png" });

		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUser));
		AddApiRequest(MsgPackDataAPI.CreateConnection<DayQuestListRes>("/day_quest/get_day_quest", OnReceiveDayQuestList));
	}

	private void OnReceiveUser(UserDataRes res)
	{
		if (res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// The page shows the single stored quest: it is replaced by the fresh entry with the same id;
	/// if the list no longer holds it, the stored one stays.
	/// </summary>
	private void OnReceiveDayQuestList(DayQuestListRes res)
	{
		if (!res.header.IsSuccess()) {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			return;
		}
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel[]>(res.dayQuestList);
		int questId = BattleSelectedModel.Get().questId;
		DayQuestDataModel quest = Singleton<DataBase>.Instance.GetModel<DayQuestDataModel>();
		foreach (DayQuestDataModel data in res.dayQuestList) {
			if (data.dayQuestId == questId) quest = data;
		}
		if (quest == null) return;
		Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(quest);

		var unitImages = new HashSet<string>();
		var materialImages = new HashSet<string>();
		foreach (DayQuestDifficultyModel difficulty in quest.difficulties) {
			foreach (RewardDataModel reward in difficulty.obtainableItem) {
				// Unit rewards are png icons, material rewards jpg.
				if (reward.itemType == ItemIconUtility.CATEGORY_UNIT) unitImages.Add(reward.unitImg + ".png");
				else if (reward.itemType == ItemIconUtility.CATEGORY_MATERIA) materialImages.Add(reward.unitImg + ".jpg");
			}
		}
		AddTextureList("unit/icon", new List<string>(unitImages), false);
		AddTextureList("item/material", new List<string>(materialImages), false);
	}
}
