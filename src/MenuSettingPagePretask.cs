/*
 * Registers the menu and settings atlases and the shared background, and adds a single
 * sound-effect bundle under the se type. It involves no API request and no model.
 */
using HgResponse;
using System.Collections.Generic;


public class MenuSettingPagePretask : ConnectionTask {

	public MenuSettingPagePretask() {
	}

	public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
		textureNames.Add("menu_parts.png");
		textureNames.Add("settings_page.png");
		AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
		textureOtherNames.Add("other_bg.jpg");
		AddTextureList("menu_parts", textureOtherNames, false);

        // preload of vioce for deckset
        string seType = "se";
        List<string> seKeluaName = new List<string>();
        seKeluaName.Add("se_50001_hero_Main");
        AddAssetbundleList(seType, seKeluaName, false, false);
    }
}
