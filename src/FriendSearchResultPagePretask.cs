/*
 * Builds a friend search from the popup's current input and sends it. Search type 1 uses the
 * keyword text under category "id_name"; type 2 maps the selected category label and value label
 * back to their codes. If either part stays empty, the method returns without a request, so no
 * result model is stored. On success, the results are stored and each user's leader icon is
 * queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSearchResultPagePretask : ConnectionTask {

	private FriendSearchPopupPageController pageController;
	private int searchType;

	public FriendSearchResultPagePretask(FriendSearchPopupPageController pageController, int searchType) {
		this.pageController = pageController;
		this.searchType = searchType;
	}
	
	public override void OnStartConnection()
	{
		// atlas
		{
			var atlasList = new List<string> {
				"Friend_Page.png",
				"unit_base.png"
			};
			AddTextureList("atlas", atlasList);
		}
		var menuImageList = new List<string>();
		menuImageList.Add("other_bg.jpg");
		AddTextureList("menu_parts", menuImageList);
		
		string category = string.Empty;
		string value = string.Empty;
		if (searchType == 1) {
			category = "id_name";
			value = pageController.KeywordLabel.text;
		} else if (searchType == 2) {
			// The last category whose label matches wins, and the value label is looked up only
			// inside that category; for example, if label "Rank" maps to code "rank", only values
			// listed under "rank" are compared.
			UserSearchCategoryModel[] candList = pageController.CategoryList;
			foreach (UserSearchCategoryModel model in candList) {
				if (model.label == pageController.CurrentCategoryLabel) {
					category = model.category;
				}
			}
			UserSearchValueModel[] valueList = pageController.CatValueList;
			foreach (UserSearchValueModel model in valueList) {
				if (model.category == category) {
					foreach (UserSearchValueListModel valModel in model.valueList) {
						if (valModel.label == pageController.CurrentValueLabel) {
							value = valModel.value + string.Empty;
						}
					}
				}
			}
		}
		// Any other search type, an unmatched label or an empty keyword leaves a string empty.
		// Returning here skips the request, but the atlas and background stay queued.
		if (category == string.Empty || value == string.Empty) 
		{
			return;
		}
		// Only the value is URL-escaped, because it can hold typed keyword text; the category code
		// is inserted as it is.
		string escape_value = WWW.EscapeURL(value);
		string url = "/friend/search_users?category=" + category + "&value=" + escape_value;
		AddApiRequest(MsgPackDataAPI.CreateConnection<FriendSearchResultRes>(
			url,
			OnReceiveFriendSearchResult
			));
	}
	
	void OnReceiveFriendSearchResult(FriendSearchResultRes res) {
		if(res.header.IsSuccess()) {
			Singleton<DataBase>.Instance.SetModel(res.searchUsersResult);	
			var unitImgList = new List<string>();
			// search
			for(int i=0, cnt=res.searchUsersResult.Length; i<cnt; i++) {
				unitImgList.Add(res.searchUsersResult[i].leaderUnitData.unitMst.img + ".png");
			}	
			AddTextureList("unit/icon", unitImgList);
		} else {
            Debug.LogWarning ("server error: ["+res.header.status+"]"+res.header.errorMessage);
		}		
	}
}
