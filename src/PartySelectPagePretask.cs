/*
 * Prepares the partner party select screen. It queues shared atlas and background textures and
 * unit union master data, then stores the chosen partner's user id and leader unit data id in
 * PartyRuntimeModel. Party data comes either from a new /battle/get_parties request or from the
 * cached PartyModel[] when that cache's partner unit already matches. Both paths end in an
 * OnReceivePartiesInfo overload that queues the character bundles of assigned units. Boost item
 * info is requested separately; it is stored and its icon textures are queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartySelectPagePretask : ConnectionTask
{
	/// <summary>
	/// Partner user id, stored on the runtime model and sent as partner_uid.
	/// </summary>
	private int uid;
	/// <summary>
	/// Partner leader's unit data id, compared with the cached partner unit to decide whether the
	/// API call is needed.
	/// </summary>
	private int unit_data_id;

	public PartySelectPagePretask (int uid, int unit_data_id)
	{
		this.uid = uid;
		this.unit_data_id = unit_data_id;		
	}
	
	public override void OnStartConnection ()
	{
		List<string> imgList = new List<string> ();
		imgList.Add ("unit_base.png");
		imgList.Add ("party_edit_page.png");
		imgList.Add ("Unit_Page.png");
		imgList.Add ("Unit_Detail_Page.png");
		imgList.Add ("party_common_parts.png");
		AddTextureList ("atlas", imgList, false);

		List<string> imgList2 = new List<string> ();
		imgList2.Add ("bg_party.jpg");
		AddTextureList ("party_edit_page", imgList2, false);

		GetData<UnitGetUnitUnionMstRequest,UnitUnionMstModel>(null);

		// These values stay on the runtime model after this task; PartyEditPagePretask turns the
		// partner display on when UnitDataId is positive.
		PartyRuntimeModel.Get ().Uid = uid;
		PartyRuntimeModel.Get ().UnitDataId = unit_data_id;

		// パーティ情報を取得
		// フレンド申請ダイアログでボタンをクリックした時にget_party APIを発行しているのにPartySelectPagePretask内でダブルで発行している為、
		// 最初に取得できたモデル内のパートナーユニットデータIDと次に判定するパートナー選択画面へ飛ぶ時に指定したパートナーユニットデータIDが一致したらAPIに投げるのをやめる
		PartyModel[] partyModels = Singleton<DataBase>.Instance.GetModel<PartyModel[]>();
		int partnerUnitDataId = 0;
		if (partyModels!= null){
			
			foreach(PartyModel model in partyModels)
			{
				// パーティにユニットが設定されているならば
				if ( model.partyUnit != null ){
					foreach(PartyUnitModel partyUnit in model.partyUnit)
					{
						// The break leaves only this inner loop, so a later party that also holds
						// a partner unit overwrites the id; the value kept comes from the last
						// such party.
						if(partyUnit.isPartnerUnit != 0) {
							partnerUnitDataId = partyUnit.unitDataId;
							break;
						}
					}
				}
			};
			
			// Example: a cached partner id of 57 with a requested 57 reuses the cache, while a
			// requested 60 sends the request. A cache with no partner unit leaves 0, which matches
			// only a requested id of 0.
			if(partnerUnitDataId != unit_data_id){
				AddApiRequest (MsgPackDataAPI.CreateConnection<PartyRes> ("/battle/get_parties?partner_uid=" + uid + "&partner_leader_unit_data_id=" + unit_data_id, OnReceivePartiesInfo));
			}else{
				OnReceivePartiesInfo(partyModels);
			}
		}else{
			AddApiRequest (MsgPackDataAPI.CreateConnection<PartyRes> ("/battle/get_parties?partner_uid=" + uid + "&partner_leader_unit_data_id=" + unit_data_id, OnReceivePartiesInfo));
		}
		AddApiRequest (MsgPackDataAPI.CreateConnection<BoostItemInfoRes> ("/item_list/boost_item_info", OnReceiveBoostItemInfo));
	}
	
	private void OnReceivePartiesInfo(PartyRes res) {
		if (res.header.IsSuccess ()) {
			// The fresh list replaces the cached one, so a later visit with the same partner can
			// skip the request.
			Singleton<DataBase>.Instance.SetModel<PartyModel[]>(res.partyList);

			List<string> itemList = new List<string> ();		// キャラクター画像(小) ファイルパスリスト作成
			foreach(PartyModel model in res.partyList)
			{
				// パーティにユニットが設定されているならば
				if ( model.partyUnit != null ){
					foreach(PartyUnitModel partyUnit in model.partyUnit)
					{
						if(partyUnit.unitDataId != 0) {
							// バトルマップユニット(デフォルト)ファイル名取得？
							itemList.Add (partyUnit.assetName);
						}
					}
				}
			}
			// バトルマップユニットアセットバンドルデータ取得
			AddAssetbundleList ("lightcharacter", itemList, true, false);
		} else {
			// On failure the cached parties stay as they were and no bundles are queued.
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}


	/// <summary>
	/// Cache path: it collects the same bundles as the response handler but stores nothing, since
	/// these models already come from the DataBase.
	/// </summary>
	private void OnReceivePartiesInfo(PartyModel[] p_model) {

		List<string> itemList = new List<string> ();		// キャラクター画像(小) ファイルパスリスト作成
			
		foreach(PartyModel model in p_model)
		{
			// パーティにユニットが設定されているならば
			if ( model.partyUnit != null ){
				foreach(PartyUnitModel partyUnit in model.partyUnit)
				{
					if(partyUnit.unitDataId != 0) {
						// バトルマップユニット(デフォルト)ファイル名取得？
						itemList.Add (partyUnit.assetName);
					}
				}
			}
		}

		// バトルマップユニットアセットバンドルデータ取得
		AddAssetbundleList ("lightcharacter", itemList, true, false);
	}
	

	private void OnReceiveBoostItemInfo(BoostItemInfoRes res) {
		// ブーストアイテム情報の取得が失敗したらアイコンを表示しない
		if (res.header.IsSuccess ()) {
			Singleton<DataBase>.Instance.SetModel<BoostItemInfoDataModel>(res.boostItemInfoData);
			
			BoostItemInfoData[] boostInfoData = res.boostItemInfoData.boostItemInfoData;
			// アイコンテクスチャの取得
			setBoostItemImgTexture(boostInfoData);
		}else{
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	private void setBoostItemImgTexture(BoostItemInfoData[] model)
	{
		List<string> imageList = new List<string> ();
		
		foreach (BoostItemInfoData boostItemInfoData in model) {
			// Entries with a null img are skipped rather than producing a bare ".jpg" name.
			if (boostItemInfoData.img == null) {
				continue;
			}
			imageList.Add (boostItemInfoData.img + ".jpg");
		}
		
		AddTextureList ("item/boost", imageList, false);
	}
}
