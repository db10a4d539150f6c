/*
 * Prepares the friend search page by queuing the sort atlas and the search background. The search
 * configuration is requested only when none is stored in the DataBase. Once the callback has
 * stored it, later visits reuse it without another request.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSearchPagePretask : ConnectionTask {

	public FriendSearchPagePretask() {}
	
	public override void OnStartConnection()
	{
		// atlas
		{
			var atlasList = new List<string> {
				"unit_sort.png"
			};
			AddTextureList("atlas", atlasList);
		}
		var friendImageList = new List<string>();
		friendImageList.Add("search_bg2.png");
		AddTextureList("friend_page", friendImageList);

		// search config
		var configModel = Singleton<DataBase>.Instance.GetModel<FriendSearchConfigModel>();
		if(configModel == null)
			AddApiRequest(MsgPackDataAPI.CreateConnection<FriendSearchConfigRes>(
				"/friend/get_search_config", 
				OnReceiveFriendSearchConfig
				));
	}

	void OnReceiveFriendSearchConfig(FriendSearchConfigRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.searchConfig);
			Debug.Log("res:" + res.searchConfig);
		} else {
            Debug.LogWarning ("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}		
	}
}
