/*
 * Registers one atlas and the shared menu background, then requests migration info from
 * /migration/publish. On success the response's migrationInfo is stored as MigrationInfoModel. On
 * failure a warning with the status and message is logged and nothing is stored.
 */
using HgResponse;
using System.Collections.Generic;
using UnityEngine;

public class MenuMigrationPublicationPretask : ConnectionTask {

	public MenuMigrationPublicationPretask() {
    }
	
    public override void OnStartConnection() {
        List<string> textureNames = new List<string>();
        textureNames.Add("menu_feature_parts.png");
        AddTextureList("atlas", textureNames, false);
		
        List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("other_bg.jpg");
        AddTextureList("menu_parts", textureOtherNames, false);
		
        AddApiRequest(MsgPackDataAPI.CreateConnection<MigrationInfoRes>("/migration/publish", OnReceiveMigrationInfo));
    }
	
    private void OnReceiveMigrationInfo(MigrationInfoRes res) {
        if (res.header.IsSuccess()) {
            // save the model
            Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>(res.migrationInfo);
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
