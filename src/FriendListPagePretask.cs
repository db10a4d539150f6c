/*
 * Prepares the friend list page. It queues the friend atlases and the menu background, deletes any
 * stored FriendListModel and requests a new one. The callback builds leader-unit icon names from
 * the response and queues them.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendListPagePretask : ConnectionTask {
	
	public FriendListPagePretask() {}
	
	public override void OnStartConnection()
	{
		// atlas
		{
			var atlasList = new List<string> 
			{
				"Friend_Page.png",
				"unit_base.png"
			};
			AddTextureList("atlas", atlasList);
		}
		var menuImageList = new List<string>();
		menuImageList.Add("other_bg.jpg");
		AddTextureList("menu_parts", menuImageList);

		//clear
		Singleton<DataBase>.Instance.DeleteModel<FriendListModel>();
		//friendList
		this.GetData<FriendGetListRequest, FriendListModel>(onReceive, true);
	}
	private void onReceive(FriendListModel model)
	{
		var imageList = new List<string> ();
		
		for (int i =0; i<model.friendList.Length; i++) {
			imageList.Add(model.friendList[i].leaderUnitData.unitMst.img  + ".png");
		}

		//friend
		foreach (var friend in model.friendList) {
			imageList.Add(friend.leaderUnitData.unitMst.img + ".png");
		}
		// Icons are collected for friends, received applications and sent applications alike. Each
		// name is the leader unit's master image plus ".png".
		foreach (var apply in model.applyFriendList) {
			imageList.Add(apply.leaderUnitData.unitMst.img + ".png");
		}
		foreach (var applying in model.applyingFriendList) {
			imageList.Add(applying.leaderUnitData.unitMst.img + ".png");
		}
		AddTextureList("unit/icon", imageList);
	}
}
