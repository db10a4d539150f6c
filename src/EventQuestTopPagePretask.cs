/*
 * Queues the textures, the home BGM bundle and four server requests that the event quest top page
 * needs before it opens. The requests cover user data and the daily, competition and joint quest
 * lists. Their callbacks store each successful result in the shared DataBase singleton. The daily
 * quest callback also reads reward icons from its response, so those textures are queued later,
 * after OnStartConnection has returned. The pre-announcement banner is queued only when a matching
 * BannerInfoModel is already stored, so this page depends on banner data loaded earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventQuestTopPagePretask : ConnectionTask {

	public EventQuestTopPagePretask() {}

	public override void OnStartConnection() {
		var atlasList = new List<string> {
			"Event_Quest_Page.png",
			"Item_Img.png",
			"bottom_menu_parts.png",
			"Quest_Selection_Page.png",
			"evolution_page.png"
		};
		AddTextureList("atlas", atlasList);

		// user
		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>(
			"/user",
			OnUserDataConnectionFinished
			));

		// 日替わりクエスト
		AddApiRequest(MsgPackDataAPI.CreateConnection<DayQuestListRes>(
			"/day_quest/get_day_quest",
			OnDailyQuestConnectionFinished
			));

		// 対人クエスト
		AddApiRequest(MsgPackDataAPI.CreateConnection<CompetitionQuestListRes>(
			"/competition/get_competition_quest",
			OnCompetitionQuestConnectionFinished
			));

		// 協力クエスト
		AddApiRequest(MsgPackDataAPI.CreateConnection<JointQuestListRes>(
			"/joint/get_joint_quest",
			OnJointQuestConnectionFinished
			));

		var bgmList = new List<string> {
			"bgm_home"
		};

		AddAssetbundleList("bgm", bgmList, false, false);

        //event banner
        var jointPageImageList = new List<string>
        {
            "joint_banner.png",
            "compe_banner.png",
            "event_banner.png"
        };
        AddTextureList("event_quest_page", jointPageImageList);

        //コラボ等の背景画像
        var commonPageImageList = new List<string>
        {
            "bg.jpg"
        };
        AddTextureList("event_quest_parts", commonPageImageList);

        //エリア詳細の背景画像
        var areaPageImageList = new List<string>
        {
            "bg_footer.png"
        };
        AddTextureList("area_page", areaPageImageList);

        //事前告知バナー
        var orderBannerImageList = new List<string>();
        // FindModel is given a predicate that accepts a banner with a non-empty img and type 8;
        // when it returns null, no "banner" list is queued at all.
        var preliminarily_info = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>(
            model => !string.IsNullOrEmpty(model.img) && model.type == 8);
        if (preliminarily_info != null)
        {
            // The img value is used as the file name exactly as stored, with no extension added,
            // unlike the reward icons below.
            orderBannerImageList.Add(preliminarily_info.img);
            AddTextureList("banner", orderBannerImageList);
        }
	}

	void OnUserDataConnectionFinished(UserDataRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.user);

		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}

	void OnDailyQuestConnectionFinished(DayQuestListRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.dayQuestList);
			var unitImgList = new List<string>();
			var materialImgList = new List<string>();
			// Each quest's clear reward can add at most one texture name, and the Contains checks
			// drop repeats, so five quests that share one reward image queue it only once.
			foreach (var data in res.dayQuestList) {
				var rewData = data.clearCompReward;
				// unit
				if (rewData.itemType == 1) {
					if (!unitImgList.Contains(rewData.unitImg+ ".png"))
						unitImgList.Add(rewData.unitImg + ".png");
				}
				// material
				if (rewData.itemType == 8) {
					// Material rewards reuse the unitImg field but take a .jpg extension; for
					// example, unitImg "m01" becomes "m01.jpg" under "item/material".
					if (!materialImgList.Contains(rewData.unitImg + ".jpg"))
						materialImgList.Add(rewData.unitImg + ".jpg");
				}
			}

			// Empty lists are skipped, so no texture request is queued when no reward of that kind
			// appears.
			if (unitImgList.Count > 0)
				AddTextureList("unit/icon", unitImgList, false);
			if (materialImgList.Count > 0)
				AddTextureList("item/material", materialImgList, false);
		} else {
			// A stored error model is reused if one exists; otherwise a fresh ScriptableObject is
			// created. The model is then given the failed header and the daily quest category.
			var errModel = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
			if(errModel == null) errModel = ScriptableObject.CreateInstance<OnErrorModel>();
			errModel.header = res.header;
			errModel.category = OnErrorModel.ErrorCategory.DayQuest;

            Debug.LogWarning ("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	/// <summary>
	/// On failure, the competition and joint callbacks store nothing and log nothing.
	/// </summary>
	void OnCompetitionQuestConnectionFinished(CompetitionQuestListRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.competitionQuestList);
		}
	}
	void OnJointQuestConnectionFinished(JointQuestListRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.jointQuestList);
		}
	}
}
