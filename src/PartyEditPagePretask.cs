/*
 * Prepares the party edit screen by queueing shared atlas and background textures and unit union
 * master data. Depending on which screen the player came from, it also loads party lists, user
 * data or the character asset bundle of the unit being edited. Party responses go to
 * onReceivePartiesInfo, which queues each assigned unit's bundle and face icon, and unit list
 * responses go to onReceiveUnitListInfo. State is shared through the DataBase singleton and
 * PartyRuntimeModel: a positive partner unit data id turns the partner display on, and a selected
 * unit triggers a detail fetch whose result replaces PartyEditRuntimeModel.UnitModel.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyEditPagePretask : ConnectionTask {
	/// <summary>
	/// Origin code read by the switch in OnStartConnection; any value outside 0 to 5 falls to the
	/// default branch, which clears the selected unit.
	/// </summary>
	private int from;
	/// <summary>
	/// When true, the computed sendType is written to the static PartyEditPageController.sendType;
	/// it is 1 only for origin 2 and 0 otherwise. When false, that static keeps its previous value.
	/// </summary>
	private bool isSetSendType;

	public PartyEditPagePretask(int from, bool isSetSendType = false) {
		this.from = from;
		this.isSetSendType = isSetSendType;
	}

	public override void OnStartConnection() {
		List<string> imgList = new List<string>();
		imgList.Add ("unit_base.png");
		imgList.Add ("party_edit_page.png");
		imgList.Add ("Unit_Page.png");
		imgList.Add ("Unit_Detail_Page.png");
		imgList.Add ("party_common_parts.png");
		AddTextureList ("atlas", imgList, false);
		List<string> imgList2 = new List<string> ();
		imgList2.Add ("bg_party.jpg");
		AddTextureList ("party_edit_page", imgList2, false);
		// No callback is given, so nothing further is queued when this master data arrives.
		GetData<UnitGetUnitUnionMstRequest,UnitUnionMstModel> (null);
		int sendType = 0;
		switch (from) {
			//チュートリアルピックアップ選択画面から
			case 0:
				GetData<TutorialGetPartiesRequest,PartyModel[]> (onReceivePartiesInfo);
				PartyRuntimeModel.Get().ShowPartner = false;
				break;
			//通常部隊編成画面から
			case 1:
				// Once the selected unit is cleared and GetModel returns null, the unit detail
				// fetch near the end of this method is skipped, because that fetch needs a
				// UnitSelectedModel.
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (null);
				GetData<PartyGetPartiesRequest,PartyModel[]> (onReceivePartiesInfo);
				PartyRuntimeModel.Get().ShowPartner = false;
				break;
			//編成：ユニット選択画面から戻る時
			case 2:
				PartyEditRuntimeModel partyUnitRuntime2 = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				// If the edit runtime model is missing, this branch fetches nothing, but sendType
				// still becomes 1.
				if(partyUnitRuntime2 != null){
					if(partyUnitRuntime2.UnitModel != null){
						List<string> ctrReqitemList = new List<string> ();
						// A unitMstId of 0 or less adds no name, so an empty list is passed on.
						if(partyUnitRuntime2.UnitModel.unitMstId > 0){
							ctrReqitemList.Add (partyUnitRuntime2.UnitModel.unitMst.assetName);
						}
						AddAssetbundleList ("lightcharacter", ctrReqitemList, true, false);
					}else{
						// With no unit being edited, the whole party list is reloaded instead of a
						// single character bundle.
						GetData<PartyGetPartiesRequest,PartyModel[]> (onReceivePartiesInfo);
					}
					GetData<UserRequest, UserDataModel>(null, true);
				}
				sendType = 1;
				break;
			//育成画面から
			case 3:
				PartyEditRuntimeModel partyUnitRuntime3 = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
				List<string> itemList = new List<string> ();
				// Unlike case 2, this branch reads PartyEditRuntimeModel and its UnitModel without
				// null checks, so the caller must have set both.
				if(partyUnitRuntime3.UnitModel.unitMstId > 0){
					itemList.Add (partyUnitRuntime3.UnitModel.unitMst.assetName);
				}
				AddAssetbundleList ("lightcharacter", itemList, true, false);
				GetData<UserRequest, UserDataModel>(null);
				break;
			//メイン部隊編成画面から
			case 4:
				GetData<PartyGetPartiesRequest,PartyModel[]>(onReceivePartiesInfo);
				break;
			//戦闘準備画面から編成面へ遷移
			case 5:	
				break;
			//通常の画面
			default:
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (null);
				break;
		}

		if (isSetSendType) {
			PartyEditPageController.sendType = sendType;
		}

		// 編成画面にきた時はパートナー情報を含んだ編成に変更する。
		PartyRuntimeModel partyRuntime = Singleton<DataBase>.Instance.GetModel<PartyRuntimeModel>();
		if(partyRuntime != null){
			// A positive partner unit data id, such as the one PartySelectPagePretask stores,
			// turns the partner display back on even after cases 0 and 1 set it to false.
			if(partyRuntime.UnitDataId > 0){
				PartyRuntimeModel.Get ().ShowPartner = true;
			}

		}
		if (PartyEditPageController.InChangeUnit != null) {
			UnitSelectedModel unitModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel> ();
			// The detail request runs only while a unit swap is in progress and a selected unit
			// with a positive unitDataId exists; its result goes to onReceiveEntireUnitInfo.
			if (unitModel != null && unitModel.unitModel != null && unitModel.unitModel.unitDataId > 0) {
				GetDataFromServer<UnitGetEntireUnitRequest,UnitSimpleModel> ((UnitSimpleModel model) => {
					onReceiveEntireUnitInfo (model);
				}).SetUnitDataId (unitModel.unitModel.unitDataId);
			}
		}

		// アトラス画像などで共通化が利くものはアンロードしない。
		SetUnloadAssetBundleAll(false);
		SetUnloadTextureAll(false, false);

		// The unit list is fetched when it is absent or flagged stale; SummonEffectPagePretask
		// raises needGetApi after a successful summon.
		if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() == null || Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi) {
			GetData<UnitGetUnitListRequest,UnitListModel> (onReceiveUnitListInfo);
		}
	}

	private void onReceivePartiesInfo(PartyModel[] model)
	{
		List<string> itemList = new List<string> ();		// キャラクター画像(小) ファイルパスリスト作成
		List<string> resItemList = new List<string> ();	// キャラクター画像(小) ファイル名リスト作成

		foreach(PartyModel partyModel in model)
		{
			// パーティにユニットが設定されているならば
			if ( partyModel.partyUnit == null ) continue;
			foreach(PartyUnitModel partyUnit in partyModel.partyUnit)
			{
				// A unitDataId of 0 marks an empty slot, which adds neither a bundle name nor an
				// icon.
				if(partyUnit.unitDataId != 0) {
					// バトルマップユニット(デフォルト)ファイル名取得？
					itemList.Add (partyUnit.assetName);

					// ユニット顔アイコン(スペシャリティアイコン付き)ファイル名取得？
					resItemList.Add (partyUnit.img + ".png");
				}
			}
		}
		// バトルマップユニットアセットバンドルデータ取得
		AddAssetbundleList ("lightcharacter", itemList, true, false);

		// ユニット顔アイコン取得
		AddTextureList("unit/icon", resItemList, false);
	}

	// パートナーユニットの詳細基本情報の取得
	private void onReceiveEntireUnitInfo(UnitSimpleModel model)
	{
		// パートナーユニット詳細基本情報の保持
		PartyEditRuntimeModel runtimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel> ();
		// If no edit runtime model exists, the fetched detail is dropped.
		if (runtimeModel != null) {
			runtimeModel.UnitModel = model;
		}
	}

	// ユニット選択画面の必要結晶情報
	private void onReceiveUnitListInfo(UnitListModel model)
	{
		// Clearing the flag marks the cached list as current, so the next visit skips the request;
		// icons are queued for every unit, duplicates included.
		model.needGetApi = false;
		List<string> iconList = new List<string> ();
		for(int i = 0; i < model.unitList.Length; i++){
			iconList.Add(model.unitList[i].unitMst.img + ".png");
		}
		AddTextureList ("unit/icon", iconList, false);
	}
}
