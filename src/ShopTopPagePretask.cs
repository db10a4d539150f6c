using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ShopTopPagePretask : ConnectionTask {
	public ShopTopPagePretask () {
	
	}
	
	public override void OnStartConnection () {
		Singleton<DataBase>.Instance.DeleteModel<ShopTopModel>();
		
		List<string> atlasItemList = new List<string>();
		atlasItemList.Add("shop_page.png");
		AddTextureList ("atlas", atlasItemList, false);

		List<string> itemList = new List<string>();
		itemList.Add("other_bg.jpg");
		AddTextureList ("menu_parts", itemList, false);

		// ゲーム内通貨・有料石取得
		int market = 2;
#if UNITY_ANDROID
		market = 2;
#elif UNITY_IPHONE
		market = 2;
#endif
		// API通信
		AddApiRequest (MsgPackDataAPI.CreateConnection<ShopTopRes>("/shop?market="+market, OnReceiveShopTop));
		AddApiRequest (MsgPackDataAPI.CreateConnection<BoostItemInfoRes> ("/item_list/boost_item_info", OnReceiveBoostItemInfo));
		
	}

	private void OnReceiveShopTop(ShopTopRes res) {
		// ショップ画面処理が成功したら
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
			
			// 商品アイコンテクスチャの取得
			setProductItemImgTexture(res.shopTop.productList);
			
			// use + 個数アイコンテクスチャ取得
			setItemIconTexture(res.shopTop);
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

		Singleton<PurchaseManager>.Instance.AddAllPurchaseFinishCallBack (OnGetFinishProductListSuccess, OnGetFinishProductListError, null, null, null, null);
		Singleton<PurchaseManager>.Instance.requestProductList ();
	}

	// The native store now holds the product list, which purchases read their points and prices from.
	public void OnGetFinishProductListSuccess(string msg) {
		Debug.Log ("product list: " + msg);
	}

	public void OnGetFinishProductListError(string msg) {
	}

	private void OnReceiveBoostItemInfo(BoostItemInfoRes res) {
		// ブーストアイテム情報の取得が成功したら
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<BoostItemInfoDataModel>(res.boostItemInfoData);
			BoostItemInfoData[] boostInfoData = res.boostItemInfoData.boostItemInfoData;
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	private void setProductItemImgTexture(ProductListModel[] model)
	{
		List<string> imageList = new List<string> ();
		
		foreach (ProductListModel  productListModel in model) {
			if (productListModel.img == null || imageList.Contains(productListModel.img)) {
				continue;
			}
			imageList.Add (productListModel.img);
		}

		// 画像取得
		AddTextureList ("item", imageList, false);

	}
	
	private void setItemIconTexture(ShopTopModel model)
	{
		List<string> imageList = new List<string> ();
		
		foreach (ShopViewListModel shopViewListModel in model.shopViewList) {
			if (shopViewListModel.img == null || imageList.Contains(shopViewListModel.img + ".png") 
				|| TextureListModel.GetTextureModel("item/icon", shopViewListModel.img + ".png")) {
				continue;
			}
			imageList.Add (shopViewListModel.img + ".png");
		}
		
		foreach (ProductListModel productListModel in model.productList) {
			foreach (MarketPointItemListModel marketPointitemlistmodel in productListModel.marketPointItemList) {
				if (marketPointitemlistmodel.icon == null || imageList.Contains(marketPointitemlistmodel.icon + ".png") 
				    || TextureListModel.GetTextureModel("item/icon", marketPointitemlistmodel.icon + ".png")) {
					continue;
				}
				imageList.Add (marketPointitemlistmodel.icon + ".png");
			}
		}
		
		// 画像取得
		AddTextureList ("item/icon", imageList, false);
	}
}
