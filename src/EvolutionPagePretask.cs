/*
 * Prepares the evolution page by queuing its atlases and the party background, then fetching the
 * unit list, the level master data and the user data. The unit list is requested only when it is
 * missing or flagged needGetApi, and its callback clears that flag and queues every unit's icon.
 * Later visits therefore reuse the cached list until it is deleted or flagged again. Level master
 * data is fetched only while no LevelMstListModel is stored. User data is requested on every
 * visit.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolutionPagePretask : ConnectionTask {

	public EvolutionPagePretask() {}

	public override void OnStartConnection()
	{
		var atlasList = new List<string> {
			"evolution_page.png",
			"unit_base.png",
			"Unit_Page.png",
			"unit_sort.png"
				
		};
		AddTextureList("atlas", atlasList);

        var partyEditPageImageList = new List<string>
        {
            "bg_party.jpg"
        };
        AddTextureList("party_edit_page", partyEditPageImageList);

		// unit list
		if(Singleton<DataBase>.Instance.GetModel<UnitListModel>() == null || Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi)
			AddApiRequest(MsgPackDataAPI.CreateConnection<UnitListRes>(
				"/unit/get_unit_list",
				OnReceiveUnitListInfo
				));

		// A null callback means this request only fills the stored model and queues no textures.
		if (Singleton<DataBase>.Instance.GetModel<LevelMstListModel>()==null)
			GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null, true);

		// user info
		AddApiRequest(MsgPackDataAPI.CreateConnection<UserDataRes>(
			"/user",
			OnReceiveUserInfo));
	}

	void OnReceiveUnitListInfo(UnitListRes res)
	{
		if (res.header.IsSuccess())
		{
			// The flag is cleared before storing so the stored list counts as fresh, and the check
			// in OnStartConnection then skips the request on the next visit.
			res.unitList.needGetApi = false;
			Singleton<DataBase>.Instance.SetModel(res.unitList);
			
			// icon
			var unitImgList = new List<string>();
			// Each icon name is the unit's master image name plus ".png"; repeated units are not
			// filtered.
			for(int i=0, cnt=res.unitList.unitList.Length; i<cnt; i++) {
				unitImgList.Add(res.unitList.unitList[i].unitMst.img + ".png");
			}
			AddTextureList("unit/icon", unitImgList);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}
	}
	
	void OnReceiveUserInfo(UserDataRes res) {
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel(res.user);
		} else {
            Debug.LogWarning("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}		
	}

}
