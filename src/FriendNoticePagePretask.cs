/*
 * Queues the friend page and unit base atlases and the shared menu background for the friend
 * notice page; it requests no server data.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendNoticePagePretask : ConnectionTask {
	
	public FriendNoticePagePretask() {}
	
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
	}
}
