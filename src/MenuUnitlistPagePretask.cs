/*
 * Loads the unit collection list and registers an icon texture for each entry's unitDetail.img
 * with .png added. Atlases and the party background are registered first. When reload is true,
 * which is the default, any stored CollectionListModel is deleted before the request.
 */
using UnityEngine;
using System.Collections.Generic;
using HgModel;

public class MenuUnitlistPagePretask : ConnectionTask {

    private bool reload;

    public MenuUnitlistPagePretask(bool reload = true) {
        this.reload = reload;
    }

    public override void OnStartConnection() {
        List<string> textureNames = new List<string>();
        textureNames.Add("menu_feature_parts.png");
        // ユニットランク
        textureNames.Add("unit_base.png");

        textureNames.Add("Unit_Page.png");

        AddTextureList("atlas", textureNames, false);

        List<string> bgNames = new List<string>();
        bgNames.Add("bg_party.jpg");
        AddTextureList("party_edit_page", bgNames, false);

        if(reload) {
            Singleton<DataBase>.Instance.DeleteModel<CollectionListModel>();
        }

        GetData<CollectionGetCollectionListRequest, CollectionListModel>(onReceiveCollectionList, false);
    }

    private void onReceiveCollectionList(CollectionListModel model) {
        List<string> iconNames = new List<string>();
        // コレクションのアイコンテクスチャ
        for (int i = 0; i < model.collectionList.Length; i++) {
            iconNames.Add(model.collectionList[i].unitDetail.img + ".png");
        }
        AddTextureList("unit/icon", iconNames, false);
    }
}
