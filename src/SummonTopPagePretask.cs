/*
 * Prepares the summon top screen. It queues atlases and field images, requests user data and area
 * summon info, and picks the BGM. Area info is stored both whole and as its field summary list,
 * the images of active fields are queued, and a requested field id is passed on through
 * SummonTopPageParamModel. The summonResult flag decides between preloading the result atlases and
 * discarding the previous summon result.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonTopPagePretask : ConnectionTask {
	/// <summary>
	/// Null means no preferred field; otherwise the value becomes PreferredFieldId once the area
	/// info arrives.
	/// </summary>
	private int? fieldId;
	/// <summary>
	/// True keeps SummonResultModel and preloads the atlases the result animation uses.
	/// </summary>
	private bool summonResult;

	public SummonTopPagePretask (int? fieldId = null, bool summonResult = false) {
		this.fieldId = fieldId;
		this.summonResult = summonResult;
	}

	public override void OnStartConnection () {
		List<string> imgList = new List<string>();
		// 画面固有で利用するアトラス
		imgList.Add ("Summon_Page.png");
		imgList.Add ("home_page_parts.png");
		// 回して」、「すべて結果を見る」ボタンで利用。召喚結果の演出では使わない
		imgList.Add ("home_dial_parts.png");
		// 召喚画面では使わないけれど10連演出で利用されるため事前にロード
		if(summonResult) {
			imgList.Add ("Summon_Gacha_parts.png");
			imgList.Add ("unit_base.png");
		} else {
			// 召喚結果から召喚トップに帰らない
			Singleton<DataBase>.Instance.DeleteModel<SummonResultModel>();
		}
		AddTextureList ("atlas", imgList, false);

		List<string> img2List = new List<string>();
		// 召喚画面で利用するフィールド
		img2List.Add ("summon_bg2.png");
		img2List.Add ("summon_bg.jpg");
		img2List.Add ("img_summon_n_top01.jpg");
		AddTextureList ("summon_page", img2List, false);

		// ユーザー情報
		AddApiRequest (MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo));

		//エリア召喚情報
		AddApiRequest (MsgPackDataAPI.CreateConnection<AreaSummonInfoRes>("/summon/get_area_summon_info", OnReceiveAreaSummonInfo));
		
		List<string> fileList = new List<string> ();
		// During the first tutorial summon the kingdom track plays instead of the home BGM.
		if (TutorialManager.IsFirstNormalSummon()) {
			fileList.Add ("bgm_kingdom");
		} else {
			fileList.Add ("bgm_home");
		}
		AddAssetbundleList ("bgm", fileList, false, false);
	}

	private void OnReceiveUserInfo(UserDataRes res) {

		// ユーザー情報の取得が成功したら
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveAreaSummonInfo(AreaSummonInfoRes res) {
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<AreaSummonInfoModel>(res.areaSummonInfo);
			Singleton<DataBase>.Instance.SetModel<SummonFieldSummaryModel[]>(res.areaSummonInfo.fieldSummaryList);
			List<string> imageList = new List<string> ();
			foreach (SummonFieldSummaryModel fieldSummary in res.areaSummonInfo.fieldSummaryList) {
				// Inactive fields and fields with no image name get no texture.
				if (fieldSummary.active && !string.IsNullOrEmpty(fieldSummary.img)) {
					imageList.Add (fieldSummary.img + ".png");
				}
			}
			AddTextureList ("summon/field", imageList, false);

			// 表示フィールド切替指定で遷移してきた際の表示ページ指示のモデルを作る
			if(fieldId != null) {
				SummonTopPageParamModel paramModel = (SummonTopPageParamModel) ScriptableObject.CreateInstance (typeof(SummonTopPageParamModel));
				paramModel.PreferredFieldId = (int) fieldId;
				Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(paramModel);
			}
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
