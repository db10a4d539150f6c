using System.Collections.Generic;

/// <summary>
/// Loads the competition top page: its music and the competition top (CompetitionTopModel) fresh
/// from the server, with the icons of the leader units it shows and, in an event, the title logo;
/// the competition quest served is selected as the battle that the page's Start leads to.
/// </summary>
public class CompetitionTopPagePretask : ConnectionTask
{
	public CompetitionTopPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		AddAssetbundleList("bgm", new List<string> { "bgm_home" }, false, false);
		GetDataFromServer<CompetitionTopRequest, CompetitionTopModel>(OnReceiveCompetitionTop);
		AddApiRequest(MsgPackDataAPI.CreateConnection<CompetitionQuestListRes>("/competition/get_competition_quest", OnReceiveCompetitionQuestList));
	}

	private void OnReceiveCompetitionQuestList(CompetitionQuestListRes res)
	{
		if (res.header.IsSuccess()) {
			BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
			battleSelectedModel.battleType = BattleType.COMPETITION;
			battleSelectedModel.questId = res.competitionQuestList[0].competitionQuestId;
		}
	}

	private void OnReceiveCompetitionTop(CompetitionTopModel model)
	{
		var icons = new List<string> { model.leaderUnit.img + ".png" };
		foreach (CompetitionRankModel rank in model.rankingData) icons.Add(rank.leaderUnit.img + ".png");
		AddTextureList("unit/icon", icons, false);
		if (model.isEvent) AddTextureList("banner", new List<string> { model.competitionQuestMst.eventTitleLogo }, false);
	}
}
