/*
 * Registers one atlas texture and the shared other_bg.jpg background under menu_parts; it sends no
 * API request and stores no model.
 */
using HgResponse;
using UnityEngine;
using System.Collections.Generic;

public class MenuAgreementPagePretask : ConnectionTask {

	public MenuAgreementPagePretask() {
    }

    public override void OnStartConnection() {
        List<string> textureNames = new List<string>();
        textureNames.Add("menu_feature_parts.png");

        AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("other_bg.jpg");
        AddTextureList("menu_parts", textureOtherNames, false);
    }
}
