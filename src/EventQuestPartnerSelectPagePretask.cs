/*
 * Queues the partner select page's textures and a partner-party search for the selected joint
 * quest. When the search succeeds, it stores the returned parties and queues unit icons from each
 * partner's first party.
 */
using System;
using System.Collections.Generic;

public class EventQuestPartnerSelectPagePretask : ConnectionTask
{
	public override void OnStartConnection()
	{
		base.AddTextureList("atlas", new List<string>
		{
			"Friend_Page.png",
			"bottom_menu_parts.png",
			"unit_base.png"
		}, false);
		base.AddTextureList("area_page", new List<string>
		{
			"bg_footer.png"
		}, false);
		base.AddTextureList("summon_page", new List<string>
		{
			"bg.jpg"
		}, false);
		BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
		// The joint quest id comes from the shared BattleSelectedModel, so that model must already
		// be set before this task starts.
		this.AddApiRequest(MsgPackDataAPI.CreateConnection<JointPartnerPartyRes>("/joint/search_parties?joint_quest_id=" + model.jointQuestId, new Action<JointPartnerPartyRes>(this.OnSearchPartnerConnectFinished)));
	}

	private void OnSearchPartnerConnectFinished(JointPartnerPartyRes res)
	{
		// A failed header stops here, so no parties are stored and no icons are queued.
		if (!res.header.IsSuccess())
			return;
		DataBase.Instance.SetModel<JointPartnerPartyDataModel[]>(res.jointPartyList);
		List<string> list = new List<string>();
		foreach (JointPartnerPartyDataModel partnerPartyDataModel in res.jointPartyList)
		{
			// Only partyList[0] is read, so unit icons come from each partner's first party alone.
			foreach (PartyUnitModel partyUnitModel in partnerPartyDataModel.partyList[0].partyUnit)
				list.Add(partyUnitModel.img + ".png");
		}
		base.AddTextureList("unit/icon", list, false);
	}
}
