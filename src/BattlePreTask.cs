/*
 * Sets up a battle by registering textures, asset bundles and API requests on the ConnectionTask.
 * OnStartConnection first calls Init, which asks the server for battle data, or for a revived
 * pending battle, based on BattleSelectedModel. Both response handlers end in ProceedDownload.
 * ProceedDownload stores the BattleDataModel in DataBase and then calls collectBattleAssetBundle,
 * which reads that stored model back, so the store must come first. Separately, a shop request
 * refills ShopTopModel and registers item images, and the level master is fetched only if DataBase
 * lacks it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattlePreTask : ConnectionTask {

	public BattlePreTask() {
	}

	/// <summary>
	/// OnStartConnectionメソッドを実装したら、
	/// OnStartConnectionの最初にこのメソッドを呼出すように変更を行う。
	/// BattlePreTaskを継承したクラスに対しても同様の対応が必要。
	/// </summary>
	public override void OnStartConnection() {
		this.uiType = UIType.ProgressBar;
		this.retryType = RetryType.Retry;
		this.SetUnloadTextureAll(true, false);
		// Init is virtual. BattleTutorialPreTask overrides it as empty, so there this base request
		// selection is skipped and the subclass builds its own request after
		// base.OnStartConnection returns.
		this.Init();

		List<string> atlasTextureList;
		atlasTextureList = new List<string>();
		// These six atlases are requested for every battle; the tutorial branches below only add
		// to them.
		atlasTextureList.Add("battle_page.png");
		atlasTextureList.Add("event_quest_parts.png");
		atlasTextureList.Add("debug_battle.png");
		atlasTextureList.Add("damageNumbers.png");
		atlasTextureList.Add("battle_pause_page.png");
		atlasTextureList.Add("battle_continue_page.png");

		// The branches are an else-if chain, so at most one tutorial stage adds its extra atlases,
		// checked first to third.
		if (TutorialManager.IsFirstBattle()) {
			atlasTextureList.Add("conversation_page.png");	// コンヴォ表示用テクスチャ
			atlasTextureList.Add("Item_Img.png");			// 箱画像
		} else if (TutorialManager.IsSecondBattle()) {
			atlasTextureList.Add("unit_base.png");		// ユニット選択画面背景
			atlasTextureList.Add("Unit_Page.png");		// ユニット選択画面デザイン画像
		} else if (TutorialManager.IsThirdBattle()) {
			atlasTextureList.Add("quest_result_rank.png");	// バトルリザルト背景
			atlasTextureList.Add("quest_result_page.png");	// バトルリザルト背景
			atlasTextureList.Add("quest_result_sns.png");	// バトルリザルト背景
		}

		AddTextureList("atlas", atlasTextureList, false);

		// ショップで課金したあと、戦闘ボタンを押すと、遷移先でエラーが発生する
		Singleton<DataBase>.Instance.DeleteModel<ShopTopModel>();
		// market=2のみで呼び出す
		int market = 2;
		// This request is independent of the battle-data request. Its handler OnReceiveShopTop
		// writes back the ShopTopModel deleted just above.
		AddApiRequest(
			MsgPackDataAPI.CreateConnection<ShopTopRes>(
				"/shop?market=" + market,
				OnReceiveShopTop
			)
		);

		// 戦闘以外から入った場合はレベルマスタが無いので取ってくる
		// ステータス表示に使いたいのでユニットが無い場合は辻褄あわせで取ってきとく（そこでしか使ってないので）
		if (Singleton<DataBase>.Instance.GetModel<LevelMstListModel>() == null) {
			// Requested only when DataBase has no LevelMstListModel, so entering from a screen
			// that already loaded it skips this call.
			GetData<UnitGetUnitLevelMstRequest, LevelMstListModel>(null);
		}
	}

	/// <summary>
	/// OnStartConnection時に呼び出す初期化メソッド
	/// </summary>
	protected virtual void Init() {
		// Supplies the battle type and the ids chosen before this task runs.
		BattleSelectedModel selectedModel = BattleSelectedModel.Get();
		// 選択したバトルの種類によってフラグを設定する
		Singleton<EveryplayManager>.Instance.SetEnableMode(true);

		// 選択したバトルの種類によって呼び出すAPIを変更する
		if (selectedModel.IsPendingBattle) {
			// データベースからの戦闘保留データを取得
			PendingBattleModel pendingBattle =
				Singleton<DataBase>.Instance.GetModel<PendingBattleModel>();
			// The response goes to OnReceivePendingBattleData, which rebuilds BattleSelectedModel
			// from the server's battle data.
			BattleStartPendingBattleRequest req =
				this.GetData<BattleStartPendingBattleRequest, StartPendingBattleModel>(
					OnReceivePendingBattleData
				);
			// 戦闘保留復活はuri共通
			req.SetId(pendingBattle.pendingBattleId);

		} else {
			BattleGetBattleDataRequest req = new BattleGetBattleDataRequest();
			// Drops the previous battle's data before the new request, so ProceedDownload later
			// stores only fresh data.
			Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();

			// The cases differ only in which Set*Params call fills the request. Normal and Zone
			// send questId, questStepId, party and boost items; Mass sends massId; Joint sends the
			// two partner uids and no boost items.
			switch (selectedModel.battleType) {
			case BattleType.Normal:
				req = this.GetData<BattleGetBattleDataRequest, BattleDataModel>(
					OnReceiveBattleData
				);
				req.SetBattleTypeParams(
					selectedModel.questId,
					selectedModel.questStepId,
					selectedModel.partyDataId,
					selectedModel.UseBoostItemList
				);
				// On a server error, onErrorReceiveBattleData records an OnErrorModel instead of
				// OnReceiveBattleData running.
				req.SetOnError(onErrorReceiveBattleData);
				break;
			case BattleType.Mass:
				req = this.GetData<BattleGetBattleDataRequest, BattleDataModel>(
					OnReceiveBattleData
				);
				req.SetMassTypeParams(
					selectedModel.massId,
					selectedModel.partyDataId,
					selectedModel.UseBoostItemList
				);
				req.SetOnError(onErrorReceiveBattleData);
				break;
			case BattleType.Zone:
				// ゾーンバトル
				req = this.GetData<BattleGetBattleDataRequest, BattleDataModel>(
					OnReceiveBattleData
				);
				req.SetDayQuestTypeParams(
					selectedModel.questId,
					selectedModel.questStepId,
					selectedModel.partyDataId,
					selectedModel.UseBoostItemList
				);
				req.SetOnError(onErrorReceiveBattleData);
				break;
			// Competition and Joint turn Everyplay back off after it was enabled above.
			case BattleType.Competition:
				// イベントバトル
				// 移行直前のEveryplayの録画状態をリセットしてから遷移する
				Singleton<EveryplayManager>.Instance.SetEnableMode(false);
				req = this.GetData<BattleGetBattleDataRequest, BattleDataModel>(
					OnReceiveBattleData
				);
				req.SetCompetitionTypeParams(
					selectedModel.partyDataId,
					selectedModel.questId,
					selectedModel.UseBoostItemList
				);
				req.SetOnError(onErrorReceiveBattleData);
				break;
			case BattleType.Joint:
				// 協力バトル
				Singleton<EveryplayManager>.Instance.SetEnableMode(false);
				req = this.GetData<BattleGetBattleDataRequest, BattleDataModel>(
					OnReceiveBattleData
				);
				req.SetJointTypeParams(
					selectedModel.jointQuestId,
					selectedModel.jointPartnerParty1.partnerUid,
					selectedModel.jointPartnerParty2.partnerUid
				);
				req.SetOnError(onErrorReceiveBattleData);
				break;
			// Any other type, including Continue, gets no request built here and only logs an
			// error.
			default:
				// ここには来ないはず
				Debug.LogError("ノーマル、マス戦以外はここを通らないはず！");
				break;
			}
		}
		// ゲーム起動直後のアイテム複使FLGを解除
		BattleRuntimeModel battleRuntimeModel = BattleRuntimeModel.Get();
		// Cleared on every Init, whichever branch ran above.
		battleRuntimeModel.useSummonstoneContinued = false;
	}

	/// <summary>
	/// 戦闘データを取得できた場合に呼ばれるメソッド
	/// </summary>
	/// <param name="battleData">Battle data.</param>
	protected void OnReceiveBattleData ( BattleDataModel battleData ) {
		Debug.Log("OnReceiveBattleData!!!");
		// The normal path goes straight to the download step with the received data.
		ProceedDownload(battleData);
	}

	/// <summary>
	/// （復活させた）戦闘保留データを取得できた場合に呼ばれるメソッド
	/// </summary>
	/// <param name="pendingBattle">Pending battle.</param>
	private void OnReceivePendingBattleData ( StartPendingBattleModel pendingBattle ) {
		BattleDataModel battleData = pendingBattle.battleData;
		// 戦闘保存データを復活させた場合はここから遷移させる
		BattleSelectedModel battleSelected
			= BattleSelectedModel.Get ();
		// The server's battleType overrides whatever type was selected before the revive.
		battleSelected.battleType
			= ( BattleType ) battleData.battleType;
		switch (battleSelected.battleType)
		{
		case BattleType.Normal:
		// Continue is folded into Normal, so later code only ever sees Normal for both. The quest
		// list is also stored in DataBase for this case only.
		case BattleType.Continue:
			battleSelected.battleType = BattleType.Normal;
			battleSelected.questId = battleData.questId;
			battleSelected.questStepId
				= battleData.questStepId;
			battleSelected.partyDataId
				= battleData.partyDataId;
			battleSelected.fieldId
				= pendingBattle.fieldId;
			battleSelected.worldId
				= pendingBattle.worldId;
			battleSelected.areaId
				= pendingBattle.areaId;
			battleSelected.questStepStatus
				= pendingBattle.questStepStatus;
			battleSelected.areaName 
				= pendingBattle.areaName;
			Singleton<DataBase>.Instance
				.SetModel<QuestDataModel[]> (
					pendingBattle.questList);
			break;
		case BattleType.Mass:
			battleSelected.massId
				= battleData.massId;
			battleSelected.partyDataId
				= battleData.partyDataId;
			battleSelected.fieldId
				= pendingBattle.fieldId;
			battleSelected.worldId
				= pendingBattle.worldId;
			battleSelected.areaId
				= pendingBattle.areaId;
			battleSelected.areaName
				= pendingBattle.areaName;
			break;
		case BattleType.Zone:
			// ゾーンバトル
			battleSelected.questId 
				= battleData.dayQuestId;
			battleSelected.questStepId 
				= battleData.dayQuestDifficulty;
			battleSelected.partyDataId 
				= battleData.partyDataId;
			break;
		case BattleType.Competition:
			// イベントバトル
			battleSelected.questId 
				= battleData.competitionQuestId;
			battleSelected.partyDataId 
				= battleData.partyDataId;
			break;
		// Joint copies no fields back.
		case BattleType.Joint:
			// 協力バトル
			break;
		default:
			break;
		}
		// Cleared so a later Init takes the normal request path instead of reviving again.
		battleSelected.IsPendingBattle = false;
		ProceedDownload(battleData);
	}

	/// <summary>
	/// テクスチャと音楽ファイルの取得に進める
	/// </summary>
	/// <param name="battleData">Battle data.</param>
	private void ProceedDownload ( BattleDataModel battleData ) {

		// 今回の戦闘データをデータベースに保存
		Singleton<DataBase>.Instance.SetModel<BattleDataModel>( battleData );

		// 協力、イベント戦のとき預かっているユニットも持っている扱いになるため
		// ユニットアイコンをダウンロード
		if ( battleData.battleType == (int)BattleType.Competition ||
		     battleData.battleType == (int)BattleType.Joint) {
			List<string> texPathList = new List<string>();
			List<string> materialIconList = new List<string>();

			// 相手のフレンドユニットアイコン
			foreach( FriendDistanceModel friend in battleData.friendDistance ) {
				// Friend icons are added without a duplicate check; only the distance items below
				// are deduplicated.
				texPathList.Add(friend.unitImg + ".png");
			}
			// 相手の配布アイテム相手のフレンドユニットアイコン
			foreach( CompetitionQuestTargetDistanceModel target in battleData.distance ) {
				foreach (CompetitionQuestDistanceItemModel distanceItem in target.distanceItem) {
					// itemType 1 goes to the unit icon list as .png and itemType 8 to the material
					// list as .jpg. Other types are ignored.
					if (distanceItem.itemType == 1) {
						if (!texPathList.Contains(distanceItem.unitImg+ ".png")) {
							texPathList.Add(distanceItem.unitImg + ".png");
						}
					} else if (distanceItem.itemType == 8) {
						if (!materialIconList.Contains(distanceItem.unitImg+ ".jpg")) {
							materialIconList.Add(distanceItem.unitImg + ".jpg");
						}
					}
				}
			}
			// Both lists are registered even when empty.
			AddTextureList("unit/icon", texPathList, false);
			AddTextureList("item/material", materialIconList,false);
		}

		// 戦闘に必要なテクスチャの読み込み
		List<string> stageBgTexPathList = new List<string>();
		
		// Null or empty names are skipped; for example, only stageBgNormal set gives a one-entry
		// list.
		if (battleData.stageBgNormal != null
		    && battleData.stageBgNormal != string.Empty) {
			stageBgTexPathList.Add( battleData.stageBgNormal );
		}
		if (battleData.stageBgFever != null
		    && battleData.stageBgFever != string.Empty) {
			stageBgTexPathList.Add( battleData.stageBgFever );
		}
		AddTextureList("atlas", stageBgTexPathList, false);

		List<string> skillTexPathList = new List<string>();
		// Requested for every battle, in addition to the tutorial-only entry earlier.
		skillTexPathList.Add( "Item_Img.png" );
		AddTextureList("atlas", skillTexPathList, false);
		
		// 戦闘に必要な一覧をダウンロードリストへ追加
		collectBattleAssetBundle();
	}

	/// <summary>
	/// 戦闘に必要なアセットバンドル一覧をダウンロードリストへ追加
	/// </summary>
	private void collectBattleAssetBundle () {
		// 戦闘モデルを取得
		BattleDataModel battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// Without stored battle data, nothing is registered and only an error is logged.
		if ( battleData == null ) {
			Debug.LogError("バトルモデルがNULLです！");
			return;
		}

		// BGMアセットバンドルの登録
		List<string>bgmList = new List<string>();
		Debug.Log("AssetBundle BGM: " + battleData.bgmName);
		// bgmName is always added, but the boss track is added only when it is non-empty. Both go
		// under bgmCategory.
		bgmList.Add(battleData.bgmName);
		if (!string.IsNullOrEmpty(battleData.bossBgmName)) {
			bgmList.Add(battleData.bossBgmName);
		}
		AddAssetbundleList(battleData.bgmCategory, bgmList, false, false);
		
		// ステージアセットバンドルの登録
		List<string>stageList = new List<string>();
		Debug.Log("AssetBundle Stage: " + battleData.stageName);
		stageList.Add( battleData.stageName );
		AddAssetbundleList(battleData.stageCategory, stageList, false, false);
		
		
		// カテゴリのリストを作成
		Dictionary<string, HashSet<string>> categoryDic = new Dictionary<string, HashSet<string>> ();

		// パーティーユニットアセットバンドルの登録
		if (battleData.partyUnit != null) {
			foreach (PartyUnitDetailModel party in battleData.partyUnit) {
				// ユニットデータIDが0は空パーティと判断しバンドルに登録しない
				if (0 >= party.unitDataId) continue;

				HashSet<string>partyList;
				if (categoryDic.ContainsKey (party.category)) {
					partyList = categoryDic [party.category];
				} else {
					partyList = new HashSet<string>();
					categoryDic.Add (party.category, partyList);
				}
				Debug.Log("AssetBundle PartyUnit: " + party.name);
				partyList.Add (party.name);
			}
		}

		// エネミーユニットアセットバンドルの登録
		if ( battleData.wave != null ) {
			foreach( WaveModel modelWave in battleData.wave ) {
				// エネミーユニットのアセットバンドル取り出し
				foreach( EnemyModel modelEnemy in modelWave.enemy ) {

					HashSet<string>enemyList;
					if (categoryDic.ContainsKey (modelEnemy.category)) {
						enemyList = categoryDic [modelEnemy.category];
					} else {
						enemyList = new HashSet<string>();
						categoryDic.Add (modelEnemy.category, enemyList);
					}
					Debug.Log("AssetBundle EnemyUnit: " + modelEnemy.name);
					enemyList.Add (modelEnemy.name);
				}
				// 追加エネミーのアセットバンドル取り出し
				OptionalEnemy optionalEnemy = modelWave.optionalEnemy;
				if (0 < optionalEnemy.enemyMstId) {
					HashSet<string>enemyList;
					if (categoryDic.ContainsKey (optionalEnemy.category)) {
						enemyList = categoryDic [optionalEnemy.category];
					} else {
						enemyList = new HashSet<string>();
						categoryDic.Add (optionalEnemy.category, enemyList);
					}
					Debug.Log("AssetBundle OptionalEnemyUnit: " + optionalEnemy.name);
					enemyList.Add (optionalEnemy.name);
				}
			}
		}

		// フレンドユニットアセットバンドルの登録
		if (battleData.friendParty != null) {
			foreach( FriendPartyModel friendParty in battleData.friendParty ) {
				foreach (PartyUnitDetailModel unit in friendParty.friendUnit ) {
					// ユニットデータIDが0は空パーティと判断しバンドルに登録しない
					if (0 >= unit.unitDataId) continue;

					HashSet<string>friendList;
					if (categoryDic.ContainsKey (unit.category)) {
						friendList = categoryDic [unit.category];
					} else {
						friendList = new HashSet<string>();
						categoryDic.Add (unit.category, friendList);
					}
					Debug.Log("AssetBundle FriendUnit: " + unit.name);
					friendList.Add (unit.name);
				}
			}
		}

		// アセットバンドルの登録
		BattleSelectedModel selectedModel
			= Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		// Appearing and forced enemies are added only for Competition and Joint. For these types,
		// enemyAppearDistance must be non-null.
		if ( selectedModel.battleType == BattleType.Competition ||
		     selectedModel.battleType == BattleType.Joint) {
			// アセットバンドルの登録
			foreach( EventQuestEnemyDistanceModel enemy in battleData.enemyAppearDistance ) {
				foreach( EnemyModel apper in enemy.appearEnemy ) {
					
					HashSet<string>friendList;
					if (categoryDic.ContainsKey (apper.category)) {
						friendList = categoryDic [apper.category];
					} else {
						friendList = new HashSet<string>();
						categoryDic.Add (apper.category, friendList);
					}
					Debug.Log("AssetBundle FriendUnit: " + apper.name);
					friendList.Add (apper.name);
				}
				foreach( EnemyModel force in enemy.forceAppearEnemy ) {
					
					HashSet<string>friendList;
					if (categoryDic.ContainsKey (force.category)) {
						friendList = categoryDic [force.category];
					} else {
						friendList = new HashSet<string>();
						categoryDic.Add (force.category, friendList);
					}
					Debug.Log("AssetBundle FriendUnit: " + force.name);
					friendList.Add (force.name);
				}
			}
		}

		// ジャイアントボスアセットバンドルの登録
		GiantBossModel giantBoss = battleData.giantBoss;
		if( giantBoss != null && false == ArrayUtility.IsNullOrEmpty( giantBoss.giantBossPart ) ) {
			// Only the first boss part is registered.
			GiantBossPartModel giantBossPart = giantBoss.giantBossPart[0];

			if (0 < giantBossPart.enemyMstId) {
				HashSet<string>bossList;
				if (categoryDic.ContainsKey (giantBossPart.category)) {
					bossList = categoryDic [giantBossPart.category];
				} else {
					bossList = new HashSet<string>();
					categoryDic.Add (giantBossPart.category, bossList);
				}
				Debug.Log("AssetBundle BossUnit: " + giantBossPart.name);
				bossList.Add (giantBossPart.name);
			}
		}

		// カテゴリからダウンロードリストに格納
		foreach(KeyValuePair<string, HashSet<string>> pair in categoryDic) {
			string key = pair.Key;
			HashSet<string> targets = pair.Value;
			List<string> nameList = targets.ToList<string>();
			AddAssetbundleList(key, nameList, false, false);

		}
	}

	/// <summary>
	/// 戦闘データ要求でエラーを返した場合に呼ばれるメソッド
	/// </summary>
	/// <param name="header">Header.</param>
	private void onErrorReceiveBattleData( MsgPackDataHeader header ) {
		BattleSelectedModel selectedModel = BattleSelectedModel.Get();
		// Reuses a stored OnErrorModel or creates one, then stores it back with the new header.
		OnErrorModel onErrorModel = 
			Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		if (onErrorModel == null) {
			onErrorModel = UnityEngine.ScriptableObject.CreateInstance<OnErrorModel>();
		}
		onErrorModel.header = header;
		// ゾーンバトルに移行できなかった場合
		if (selectedModel.battleType == BattleType.Zone) {
			onErrorModel.category = OnErrorModel.ErrorCategory.ZONE;
		}
		// イベントバトルに移行できなかった場合
		if (selectedModel.battleType == BattleType.Competition) {
			onErrorModel.category = OnErrorModel.ErrorCategory.EVENT;
		}
		// 協力バトルに移行できなかった場合
		if (selectedModel.battleType == BattleType.Joint) {
			onErrorModel.category = OnErrorModel.ErrorCategory.JOINT;
		}
		Singleton<DataBase>.Instance.SetModel<OnErrorModel>( onErrorModel );

		Debug.LogWarning(
			"server error: [" + header.status + "]" + header.errorMessage
		);
	}

	private void OnReceiveShopTop ( ShopTopRes res ) {
		// On failure only a warning is logged, so ShopTopModel stays deleted and no item images
		// are registered.
		if ( res.header.IsSuccess() ) {
			// データベースに保存
			Singleton<DataBase>.Instance.SetModel<ShopTopModel>(res.shopTop);
			// 課金アイテムテクスチャ取得
			setProductItemImgTexture(res.shopTop.productList);
			// その他のアイテムテクスチャ取得
			setItemIconTexture(res.shopTop);
		} else {
			// エラー時の不具合対策
			Debug.LogWarning(
				"server error: [" + res.header.status + "]" + res.header.errorMessage
			);
		}
	}

	// 課金アイテム画像のダウンロード情報をセット
	private void setProductItemImgTexture(ProductListModel[] model) {
		List<string> downloadList = new List<string>();
		// データを取り出しダウンロードリストを作成
		foreach(ProductListModel productData in model){
			// img is used as-is, without adding an extension. Nulls and repeats are skipped, and
			// the list is registered under "item".
			if ((productData.img != null) && (!downloadList.Contains(productData.img))){
				downloadList.Add(productData.img);
			}
		}
		AddTextureList("item", downloadList, false);
	}

	// その他のアイテム画像のダウンロード情報をセット
	private void setItemIconTexture(ShopTopModel model) {
		List<string> downloadList = new List<string>();
		foreach(ShopViewListModel shopViewData in model.shopViewList){
			// データの取り出し
			if (shopViewData.img == null) {
				continue;
			}
			// プッシュアイテムの画像
			if (!downloadList.Contains(shopViewData.img + ".png")
			    && !TextureListModel.GetTextureModel("item/icon",shopViewData.img + ".png")) {
				downloadList.Add(shopViewData.img + ".png");
			}
		}
		foreach(ProductListModel productData in model.productList) {
			foreach(MarketPointItemListModel marketData in productData.marketPointItemList) {
				if(!downloadList.Contains(marketData.icon + ".png")
				   && !TextureListModel.GetTextureModel("item/icon", marketData.icon + ".png")) {
					// 購入に必要なアイテムのアイコン
					if(marketData.icon == null){
						continue;
					}
					downloadList.Add(marketData.icon + ".png");
				}
			}
		}
		AddTextureList("item/icon",downloadList,false);
    }
}
