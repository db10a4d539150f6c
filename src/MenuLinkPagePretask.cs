/*
 * Registers the textures for a link page: one atlas, two banners under menu_page, and the shared
 * other_bg.jpg background. It sends no API request and stores no model.
 */
using HgResponse;
using UnityEngine;
using System.Collections.Generic;

public class MenuLinkPagePretask : ConnectionTask {

	public MenuLinkPagePretask() {
	}

	public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
        textureNames.Add("settings_page.png");
        AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
        textureOtherNames.Add("banner01.png");
        textureOtherNames.Add("banner02.png");
        AddTextureList("menu_page", textureOtherNames, false);
		
		List<string> textureSubNames = new List<string>();
        textureSubNames.Add("other_bg.jpg");
        AddTextureList("menu_parts", textureSubNames, false);
    }
}
