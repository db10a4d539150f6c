using HgResponse;
using System.Collections.Generic;
using UnityEngine;

public class MenuCreditPagePretask : ConnectionTask {

	public MenuCreditPagePretask() {
	}

	public override void OnStartConnection() {
		List<string> textureAllowedExecutionNames = new List<string>();
        textureAllowedExecutionNames.Add("bg.jpg");
		textureAllowedExecutionNames.Add("title.png");
		AddTextureList("menu_credits", textureAllowedExecutionNames, false);

        AddApiRequest(MsgPackDataAPI.CreateConnection<CreditDataRes>( "/menu/getCredits", OnReceiveCreditsData));
    }

    private void OnReceiveCreditsData(CreditDataRes res) {
        if (res.header.IsSuccess()) {
            // save the model
            Singleton<DataBase>.Instance.SetModel<CreditDataModel>(res.credits);
            Singleton<DataBase>.Instance.SetModel<CopyrightsDataModel>(res.copyrights);
        } else {
            // On failure only a warning with the status and error message is logged, and neither
            // model is stored.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
