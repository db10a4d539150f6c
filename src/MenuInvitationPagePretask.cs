/*
 * Registers four atlas textures and the shared menu background, then requests invite data from
 * /menu/invite. A successful response stores its inviteData as InviteDataModel in DataBase. A
 * failed response is only logged, which leaves any previously stored model unchanged.
 */
using HgResponse;
using System.Collections.Generic;
using UnityEngine;

public class MenuInvitationPagePretask : ConnectionTask {

	public MenuInvitationPagePretask() {
	}

    public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
		textureNames.Add("menu_invitation_page.png");
        textureNames.Add("common_parts.png");
        textureNames.Add("common_base_parts.png");
        textureNames.Add("menu_feature_parts.png");
        AddTextureList("atlas", textureNames, false);
		
        List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("other_bg.jpg");
        AddTextureList("menu_parts", textureOtherNames, false);
		
        AddApiRequest(MsgPackDataAPI.CreateConnection<InviteDataRes>("/menu/invite", OnReceiveInviteData));
    }
	
    private void OnReceiveInviteData(InviteDataRes res) {
		if (res.header.IsSuccess()) {
            // save the model
            Singleton<DataBase>.Instance.SetModel<InviteDataModel>(res.inviteData);
        } else {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
