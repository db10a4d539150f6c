/*
 * Prepares the present box screen. It queues atlases and the background, requests the present list
 * from /present, and queues the serial-search banner texture if a matching banner is cached. The
 * present response is stored as PresentBoxTopModel, and its unit and material icons are queued
 * with each file name appearing only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PresentBoxPagePretask : SwitchPagePretask {
	public PresentBoxPagePretask () {
	
	}
	
	public override void OnStartConnection () {
		List<string> imgList = new List<string>();
		imgList.Add("present_box_page.png");
		imgList.Add("Item_Img.png");
		imgList.Add("shop_page.png");
		imgList.Add("unit_base.png");
		AddTextureList ("atlas", imgList, false);

		AddApiRequest (MsgPackDataAPI.CreateConnection<PresentBoxTopRes>("/present", OnReceivePresentBoxInfo));
		
		List<string> itemList = new List<string> ();
		itemList.Add("bg_presentbox.png");
		AddTextureList ("background", itemList, false);

		// プレゼントBOX画面バナー画像をセット
		List<string> items = new List<string> ();
		// A banner qualifies only if it has a non-empty image and the serial search kind; if none
		// is found, no banner texture is requested.
		BannerInfoModel model = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>((BannerInfoModel banner) => {
			return !string.IsNullOrEmpty(banner.img) && banner.type == (int)BannerModel.KIND_TYPE.SERIALSEARCH;
		});
		if (model != null) {
			items.Add (model.img);
			AddTextureList ("banner", items, false);
		}
	}
	
	private void OnReceivePresentBoxInfo(PresentBoxTopRes res) {
		// プレゼント情報の保持
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<PresentBoxTopModel>(res.presentIndex);
		
			List<string> itemList = new List<string> ();		// 画像ダウンロード(ユニット関連)
			List<string> materialList = new List<string> ();	// 画像ダウンロード(経験値、コイン)
			
			foreach (PresentDataModel model in res.presentIndex.presentList) 
			{
				// ユニットの場合
				if (model.categoryId == 1 && !itemList.Contains (model.detail.img + ".png")) {
					itemList.Add (model.detail.img + ".png");
				} else if( model.categoryId == 8 && !materialList.Contains (model.detail.img + ".jpg")) {
					materialList.Add (model.detail.img + ".jpg");
				}
			}
			// ユニットアイコンの取得
			AddTextureList ("unit/icon", itemList, false);
			
			// 経験値、コインの取得
			AddTextureList ("item/material", materialList, false);

		} else {
			// On failure no model is stored and no icons are queued.
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
