/*
 * Registers the menu atlas and background, requests menu data through GetData with no callback,
 * and adds the bgm_home bundle. Nothing here reacts when the menu data arrives.
 */
using System.Collections.Generic;

public class MenuPagePretask : ConnectionTask {

	public MenuPagePretask() {
	}

	public override void OnStartConnection() {
		List<string> textureNames = new List<string>();
		textureNames.Add("menu_parts.png");
		
		AddTextureList("atlas", textureNames, false);
		
		List<string> textureOtherNames = new List<string>();
		textureOtherNames.Add("other_bg.jpg");
		
		AddTextureList( "menu_parts", textureOtherNames, false);
		
		GetData<MenuRequest, MenuDataModel>(null, false);
		
        List<string> bgmList = new List<string>() {"bgm_home"};

        AddAssetbundleList("bgm", bgmList,false, false);
	}
}
