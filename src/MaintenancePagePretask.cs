/*
 * Prepares the maintenance page from a MaintenanceModel that must already be stored in DataBase.
 * It registers app icons from the model's daldatraApps list, four fixed backgrounds, and font
 * bundles parsed from the FontNameList resource. The BGM bundle named by the model is added only
 * when isClosed is true.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MaintenancePagePretask : ConnectionTask {

	public MaintenancePagePretask() {
	}

	public override void OnStartConnection() {
        // The model and its daldatraApps are read directly, so both must be present before this
        // task starts.
        MaintenanceModel model = Singleton<DataBase>.Instance.GetModel<MaintenanceModel>();

        List<string> textureOtherNames = new List<string>();
        // 新作アプリバナー
        foreach (DaldatraAppsModel appModel in model.daldatraApps) {
            // iconImg is used as the full file name, with no extension added.
            textureOtherNames.Add(appModel.iconImg);
        }

        AddTextureList("daldatra_apps", textureOtherNames, false);

        // 背景
        List<string> textureNames = new List<string>();
        textureNames.Add("bg_chijou.jpg");
        textureNames.Add("bg_mei.jpg");
        textureNames.Add("bg_seirei.jpg");
        textureNames.Add("bg_tenjyo.jpg");
		
		AddTextureList( "bg/maintenance", textureNames, false);

        // text asset
        TextAsset textAsset = Resources.Load("FontNameList") as TextAsset;

        if (textAsset != null) {
            // font Name
            List<string> fontNameList = new List<string>();

            using (StringReader reader = new StringReader(textAsset.text)) {
                // Same parsing as on the login page: the second comma-separated field of each line
                // is the font name, and repeated names are dropped.
                while (reader.Peek() >= 0) {
                    string[] split = reader.ReadLine().Split(',');
                    string fontName = split[1];
                    if (!fontNameList.Contains(fontName)) {
                        fontNameList.Add(fontName);
                    }
                }
            }

            // 下記のバンドルはタイトル、ホーム、スト́ーリーが一緒なので入れている
            AddAssetbundleList("font", fontNameList, false, true);
        }

        // BGM
        if (model.isClosed) {
            List<string> bgmList = new List<string>() { 
            model.bgm,
        };
            AddAssetbundleList("bgm", bgmList, false, true);
        }
	}
}
