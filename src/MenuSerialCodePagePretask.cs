/*
 * Registers one atlas and the shared background, then requests the serial event list. On success
 * the list is stored in DataBase as a SerialEventDataModel array.
 */
using HgResponse;
using System.Collections.Generic;
using UnityEngine;

public class MenuSerialCodePagePretask : ConnectionTask {

	public MenuSerialCodePagePretask() {
	}

    public override void OnStartConnection() {
        List<string> textureNames = new List<string>();
        textureNames.Add("menu_invitation_page.png");
        AddTextureList("atlas", textureNames, false);
		
        List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("other_bg.jpg");
        AddTextureList("menu_parts", textureOtherNames, false);
		
        AddApiRequest(MsgPackDataAPI.CreateConnection<SerialEventDataRes>("/serial_code/get_serial_event_data_list", OnReceiveSerialEventDataList));
    }
	
    private void OnReceiveSerialEventDataList(SerialEventDataRes res) {
		if (res.header.IsSuccess()) {
            // save the model
            Singleton<DataBase>.Instance.SetModel<SerialEventDataModel[]>(res.serialEventDataList);
        } else {
            // A failed response only logs, which leaves any earlier stored list unchanged.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
