/*
 * Loads a player-info page for either the user or another player picked by uid. Any stored
 * MenuPlayerinfoModel is deleted before the request. The callback turns the leader unit's image
 * name into one texture and registers it under both unit/icon and unit/full.
 */
using UnityEngine;
using System.Collections.Generic;
using HgModel;

public class MenuPlayerinfoPagePretask : ConnectionTask {

    private bool otherPlayerInfo;
    /// <summary>
    /// Used only when otherPlayerInfo is true; it defaults to 0.
    /// </summary>
    private int otherPlayerUid;

    public MenuPlayerinfoPagePretask(bool otherPlayerInfo = false, int otherPlayerUid = 0) {
        this.otherPlayerInfo = otherPlayerInfo;
        this.otherPlayerUid = otherPlayerUid;
    }

	public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
		textureNames.Add("menu_parts.png");
        // 編成ページのボタン
        textureNames.Add("party_edit_page.png");
        // 結果画面のメッセージ背景
        textureNames.Add("quest_result_page.png");

        textureNames.Add("unit_base.png");
        // フレンド詳細の星
        textureNames.Add("Friend_Page.png");
        // 編成テキスト
        textureNames.Add("party_common_parts.png");
        AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
		textureOtherNames.Add("bg_party.jpg");
        
		AddTextureList("party_edit_page", textureOtherNames, false);

        // Removed before either request is added, so no earlier player's model stays stored while
        // this one loads.
        Singleton<DataBase>.Instance.DeleteModel<MenuPlayerinfoModel>();

        if(otherPlayerInfo) {
            GetData<UserOtherPlayerInfoRequest, MenuPlayerinfoModel>(onReceiveMenuPlayerinfo, true).SetUID(otherPlayerUid);
        } else {
            GetData<UserPlayerInfoRequest, MenuPlayerinfoModel>(onReceiveMenuPlayerinfo, true);
        }
	}

    private void onReceiveMenuPlayerinfo(MenuPlayerinfoModel model) {
        List<string> iconNames = new List<string>();
        // リーダーユニットのアイコンテクスチャ
        iconNames.Add(model.leaderUnitData.unitMst.img + ".png");
        AddTextureList("unit/icon", iconNames, false);
        AddTextureList("unit/full", iconNames, false);
    }
}
