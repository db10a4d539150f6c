/*
 * Registers the menu atlas and two backgrounds, requests the flashback quest list, and adds the
 * bgm_home bundle. A successful response is stored as ChapterListModel; a failed one is only
 * logged.
 */
using HgResponse;
using UnityEngine;
using System.Collections.Generic;
using HgModel;

public class MenuStoryPagePretask : ConnectionTask {

    public MenuStoryPagePretask() {
	}

    public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
		textureNames.Add("menu_parts.png");
		AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
		textureOtherNames.Add("other_bg.jpg");
        // This name carries a subfolder, so the texture is looked up as story_parts/bg_story.png
        // under menu_parts.
        textureOtherNames.Add("story_parts/bg_story.png");
		AddTextureList("menu_parts", textureOtherNames, false);
		
        AddApiRequest(MsgPackDataAPI.CreateConnection<QuestFlashBackQuestListRes>("/quest/flashBackQuestList", OnReceiveQuestFlashBackQuestList));

        List<string> bgmList = new List<string>() { "bgm_home" };
        AddAssetbundleList("bgm", bgmList, false, false);
    }
	
	private void OnReceiveQuestFlashBackQuestList(QuestFlashBackQuestListRes res) {
        if (res.header.IsSuccess()) {
            // save the model
            Singleton<DataBase>.Instance.SetModel<ChapterListModel>(res.questFlashBackQuestList);
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
