using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads one field's area map: its page prefab, the areas and the player's position, the city
/// icons, the event banners and the user.
/// </summary>
public class AreaPagePretask : ConnectionTask
{
	private int fieldId;
	private int worldId;
	private bool noUserAPI;

	/// <summary>
	/// noUserAPI keeps the stored user when another task of the same switch fetches it.
	/// </summary>
	public AreaPagePretask(int fieldId, int worldId, bool noUserAPI = false)
	{
		this.fieldId = fieldId;
		this.worldId = worldId;
		this.noUserAPI = noUserAPI;
	}

	public override void OnStartConnection()
	{
		// The page reads the field and world back from the selected battle.
		BattleSelectedModel battleSelected = BattleSelectedModel.Get();
		battleSelected.fieldId = fieldId;
		battleSelected.worldId = worldId;

		AddTextureList("atlas", new List<string> { "bottom_menu_parts.png" }, false);
		AddTextureList("area_page", new List<string> { "bg_footer.png" }, false);
		AddAssetbundleList("page", new List<string> { fieldId.ToString() }, false, false);

		AddApiRequest(MsgPackDataAPI.CreateConnection<AreaMapListRes>(
			"/map/get_area_map?field_id=" + fieldId + "&world_id=" + worldId, OnReceiveAreaMapList));

		if (!noUserAPI) {
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			GetData<UserRequest, UserDataModel>(null);
		}
		GetData<InfoGetHomeBannersRequest, BannerInfoModel[]>(OnReceiveBanners);
	}

	private void OnReceiveAreaMapList(AreaMapListRes res)
	{
		if (!res.header.IsSuccess()) {
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			return;
		}
		Singleton<DataBase>.Instance.SetModel<AreaMapDataModel[]>(res.areaMapList);
		Singleton<DataBase>.Instance.SetModel<LatestPositionModel>(res.latestPosition);

		List<string> cityIcons = new List<string>();
		foreach (AreaMapDataModel area in res.areaMapList) {
			if (!string.IsNullOrEmpty(area.cityIcon) && !cityIcons.Contains(area.cityIcon))
				cityIcons.Add(area.cityIcon);
		}
		AddAssetbundleList("area/city", cityIcons, false, false);
	}

	// Banners without an image are skipped, as on the home page.
	private void OnReceiveBanners(BannerInfoModel[] model)
	{
		List<string> imageList = new List<string>();
		foreach (BannerInfoModel banner in model) {
			if (!string.IsNullOrEmpty(banner.img))
				imageList.Add(banner.img);
		}
		AddTextureList("banner", imageList, false);
	}
}
