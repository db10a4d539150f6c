/*
 * Runs a summon on the server and prepares its result screen. The first normal summon of the
 * tutorial calls the tutorial endpoint; otherwise the summon id, the count and the current Unix
 * timestamp are sent. A successful result is stored, the cached unit list is flagged for reload,
 * and each summoned unit's model bundle and icon are queued. A failure stores an error model
 * flagged to be shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonEffectPagePretask : ConnectionTask {
	/// <summary>
	/// Summon id and count, sent as id and num.
	/// </summary>
	int id;
	int num;

	public SummonEffectPagePretask (int id, int num) {
		this.id = id;
		this.num = num;
	}

	public override void OnStartConnection () {
		int timestamp = DateTimeUtility.GetUnixTimeStampNow ();
		if (TutorialManager.IsFirstNormalSummon()) {
			string url = string.Format ("/summon/execTutorialSummon?ts={0}", timestamp);
			AddApiRequest (MsgPackDataAPI.CreateConnection<SummonResultRes>("/summon/execTutorialSummon", OnReceiveSummonResult));
		} else {
			string url = string.Format ("/summon/execSummon?id={0}&num={1}&ts={2}", id, num, timestamp);
			AddApiRequest (MsgPackDataAPI.CreateConnection<SummonResultRes> (url, OnReceiveSummonResult));
		}
	}

	private void OnReceiveSummonResult(SummonResultRes res) {
		// 成功
		// 召喚結果を保持
		if (res.header.IsSuccess ()) {
			// Only an existing list is flagged; PartyEditPagePretask reloads it on its next visit.
			if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null) {
				Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
			}
			Singleton<DataBase>.Instance.SetModel<SummonResultModel>(res.summonResult);
			
			List<string> itemList = new List<string> ();		// ユニットモデル用(リュ-インアニメーション)
			List<string> resItemList = new List<string> ();		// ユニットアイコン用
			
			// Queues one bundle and one icon per summoned unit, duplicates kept.
			for(int i = 0, max = res.summonResult.summonResultUnitList.Length;i<max;i++) {
				// モデルファイル名を取得
				itemList.Add (res.summonResult.summonResultUnitList[i].assetName);
				
				// アイコンテクスチャファイル名を取得
				resItemList.Add (res.summonResult.summonResultUnitList[i].img + ".png");
			}
			// モデル取得
			AddAssetbundleList ("lightcharacter", itemList, true, false);
			// アイコンテクスチャの取得
			AddTextureList ("unit/icon", resItemList, false);
			
			
		} else {
			Debug.LogWarning ("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// 失敗（所持石不足）→モーダルを表示させる
			OnErrorModel errorModel = UnityEngine.ScriptableObject.CreateInstance<OnErrorModel>();
			// The error model carries the failed header so the page can show its message.
			errorModel.header = res.header;
			errorModel.willShowMessage = true;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel>(errorModel);
		}
	}
}
