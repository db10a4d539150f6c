/*
 * Prepares the home page by queuing its atlases, the summon and home backgrounds, the fixed world
 * images and the home BGM bundle. It also requests user, home, ranking reward, banner and
 * competition data. With forceLoad, which is the default, those five stored models are deleted
 * before they are requested. The callbacks queue more textures from their responses: banner
 * images, the home speech character and the leader icons from competition rankings. The unit base
 * atlas is added when any ranking row exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomePagePretask : ConnectionTask
{
    bool forceLoad;

	public HomePagePretask(bool forceLoad = true) 
	{
		this.forceLoad = forceLoad;
	}

    public override void OnStartConnection()
    {
        var atlasList = new List<string> {
            "home_page_parts.png",
			"home_dial_parts.png",
            "Quest_Selection_Page.png",
			"quest_result_rank.png",
            "event_quest_parts.png",
		};
        AddTextureList("atlas", atlasList);

		// image
		var summonImageList = new List<string>();
		summonImageList.Add("bg.jpg");
		AddTextureList("summon_page", summonImageList);

        var homePageImageList = new List<string>();
        homePageImageList.Add("bg_gotoworld.png");
        homePageImageList.Add("bnr_286x100.jpg");

        homePageImageList.Add("world_0001.jpg");
        homePageImageList.Add("world_0001_02.jpg");
        homePageImageList.Add("world_0001_03.jpg");
        homePageImageList.Add("world_0002.jpg");
        homePageImageList.Add("world_0003.jpg");
        homePageImageList.Add("world_0004.jpg");
        homePageImageList.Add("world_0005.jpg");
        homePageImageList.Add("world_0009999.jpg");
        AddTextureList("home_page_fix", homePageImageList);

		if (forceLoad) {
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();
			Singleton<DataBase>.Instance.DeleteModel<EventQuestGetRankingRewardModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<BannerInfoModel[]>();
			Singleton<DataBase>.Instance.DeleteModel<CompetitionHomeRankingModel>();
		}

		//user
        this.GetData<UserRequest, UserDataModel>();

		//home
        this.GetData<HomeRequest, HomeDataModel>(this.onReceiveHomeData);

		//rank
		this.GetData<HomeGetRankingRewardRequest, EventQuestGetRankingRewardModel[]>();
		//banner
		this.GetData<InfoGetHomeBannersRequest, BannerInfoModel[]>(onReceiveHomeBanners);

		//compe
		this.GetData<HomeGetCompetitionInformationRequest, CompetitionHomeRankingModel>(onReceiveCompetitionInfo);

        // Removing the stored UnitListModel makes pages that test for a missing unit list, such as
        // the evolution page, request it again.
        deleteModelData();

		var bgmList = new List<string>();
		bgmList.Add("bgm_home");
		AddAssetbundleList("bgm", bgmList, false, false);
    }
	private void onReceiveHomeBanners(BannerInfoModel[] model)
	{
		var imageList = new List<string> ();
		
		for(int i=0;i<model.Length; i++)
		{
			// Banners without an image are skipped, and img is used as the complete file name with
			// no extension added.
			if (string.IsNullOrEmpty (model [i].img))
				continue;	
			imageList.Add(model[i].img);
		}
		AddTextureList("banner", imageList);
	}

    private void onReceiveHomeData(HomeDataModel model)
    {
        var imageList = new List<string>();
        // The speech character loads as the full-size unit image, homeSerifCharaImg plus ".png",
        // from "unit/full".
        imageList.Add(model.homeSerifCharaImg + ".png");
        AddTextureList("unit/full", imageList);
    }
    
	private void onReceiveCompetitionInfo(CompetitionHomeRankingModel model)
	{
		var imageList = new List<string> ();

		// Either ranking array may be null. Rows whose leaderUnit tests false are skipped, so a
		// row can count toward the atlas check below without adding an icon.
		if(model.rankingData.ranking!=null){
			foreach(var rank in model.rankingData.ranking)
			{
				if(rank.leaderUnit)
					imageList.Add(rank.leaderUnit.img + ".png");
			}
		}
		if(model.rankingData.eventRanking!=null){
			foreach (var eventRank in model.rankingData.eventRanking)
			{
				if(eventRank.leaderUnit)
					imageList.Add(eventRank.leaderUnit.img + ".png");
			}
		}

		// The unit base atlas depends on array length rather than on imageList, so it is queued
		// whenever any ranking has rows, even if none of them has a leader unit.
		if((model.rankingData.ranking != null && model.rankingData.ranking.Length > 0) || (model.rankingData.eventRanking != null && model.rankingData.eventRanking.Length > 0))
		{
			//ランキング順位が有る場合はアトラスが表示される
			var atlasList = new List<string> {
				"unit_base.png"};
			AddTextureList("atlas", atlasList);
		}

		// The icon request is made only when at least one leader image was found.
		if(imageList.Count > 0){
			AddTextureList("unit/icon", imageList);
		}
	}


    void deleteModelData() {
        // List画像だけ持っている Model
        Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
    }
}
