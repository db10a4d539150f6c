/*
 * Spawns pickup items around a unit by draining the drop counters kept on its runtime parameters.
 * Other code raises those counters, for example the barrier's damage handler. While this component
 * is enabled, each Update turns every pending count into one cloned prefab thrown outward from the
 * unit. Recovery and fever items are aimed at a randomly chosen candidate unit. Without a
 * drop-item setting, the object deactivates itself in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アイテムドロップ設定情報を元にアイテムをドロップさせる。
/// </summary>
public class DropItemLoader : UnitBaseBehaviour {

	private BattleUnitRuntimeParameter _parameter;	
	private DropItemSetting _setting;
	private BattlePageRuntimeSetting _runtimeSetting;
	private BoxCollider2D _bodyRect;
	private List<BattleUnit> _candidates;
	
	void Start () {
		
		// Start caches the settings. ForceLoadFullPowerRecoveryItem may also call it directly when
		// the setting is still missing.
		_setting = context.setting.dropItem;
		//ドロップするアイテムの設定がない場合は、削除する
		if (_setting == null) {
			gameObject.SetActive(false);
			return;
		}
		_runtimeSetting = context.runtimeSetting;
		_parameter = unitContext.parameter;
		_bodyRect = unit.boxCollider2D;
	}
	
	// Update is called once per frame
	void Update () {
		// Kill rewards need no candidates. Fever items are spawned only in festival battles, so in
		// other battle types this loader leaves feverTimeItemCount untouched.
		LoadPowerRecoveryItem();
		LoadHpRecoveryItem();
		LoadKillRewardItem();
		
		if(context.battleType == BattleType.Festival)
			LoadFeverTimeItem();
	}
	
	/// <summary>
	/// パワー回復アイテム読み込み
	/// </summary>
	void LoadPowerRecoveryItem() {
		if (_parameter.allPowerRecoveryItemCount == 0 && _parameter.powerRecoveryItemCount == 0) return;
		
		// When there is no candidate, the counters are kept, so the items are spawned on a later
		// frame once a candidate exists.
		_candidates = context.GetPowerRecoveryCandidates();
		if (_candidates.Count == 0) return;
		
		// Full-recovery items restore with factor 1, while normal items use the page's
		// powerItemRecoveryFactor.
		while (_parameter.allPowerRecoveryItemCount > 0) {
			CloneRecoveryItem(_setting.powerCompleteItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, 1f);
			_parameter.allPowerRecoveryItemCount--;
		}
		while (_parameter.powerRecoveryItemCount > 0) {
			CloneRecoveryItem(_setting.powerNormalItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, _runtimeSetting.powerItemRecoveryFactor);
			_parameter.powerRecoveryItemCount--;
		}
	}

	/// <summary>
	/// ライフ回復アイテム読み込み
	/// </summary>
	void LoadHpRecoveryItem() {
		if (_parameter.hpRecoveryItemCount == 0) return;
		
		_candidates = context.GetHpRecoveryCandidates();
		if (_candidates.Count == 0) return;
		
		while (_parameter.hpRecoveryItemCount > 0) {
			CloneRecoveryItem(_setting.hpItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Hp, _runtimeSetting.hpItemRecoveryFactor);
			_parameter.hpRecoveryItemCount--;
		}
	}
	
	/// <summary>
	/// フィーバータイム読み込み
	/// </summary>
	void LoadFeverTimeItem() {
		if (_parameter.feverTimeItemCount == 0) return;
		
		_candidates = context.GetFeverTimeCandidates();
		if (_candidates.Count == 0) return;
		
		while (_parameter.feverTimeItemCount > 0) {
			Debug.Log ("LoadFeverTimeItem Drop A FeverTime Item");
			CloneRecoveryItem(_setting.feverTimeItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Fever, 1f);
			_parameter.feverTimeItemCount--;
		}
	}
	/// <summary>
	/// 回復系のアイテム出現
	/// </summary>
	void CloneRecoveryItem(GameObject prefab, RecoveryItemRangeTrigger.RecoveryItemType itemType, float point) {
		var obj = CreateClone(prefab);
		var script = obj.GetComponent<RecoveryItem>();
		script.Init(context);

		// Random.Range with int arguments excludes the upper bound, so the index is valid for a
		// non-empty list. Every caller returns before this point when its list is empty.
		script.target = _candidates[Random.Range(0, _candidates.Count)];
		script.trigger.itemType = itemType;
		script.trigger.point = point;
		script.velocity = CalculationInitialVelocity();
	}

	/// <summary>
	/// １コンボ殺しで出るアイテム読み込み
	/// </summary>
	void LoadKillRewardItem() {
		while (_parameter.killRewardItemCount > 0) {
			CloneKillRewardItem();
			_parameter.killRewardItemCount--;
		}
	}
	/// <summary>
	/// １コンボ殺しで出るアイテムの実装
	/// </summary>
	void CloneKillRewardItem() {
		var obj = CreateClone(_setting.killRewardItemPrefab);
		var script = obj.GetComponent<KillRewardItem>();
		script.Init(context);
		script.velocity = CalculationInitialVelocity();
	}
	

	
	/// <summary>
	/// アイテムのクローン生成
	/// </summary>
	GameObject CreateClone(GameObject prefab) {
		// The clone is first added under the unit so that its local position puts it at the height
		// of the body collider's center. It is then moved under the play area. Assigning
		// Transform.parent keeps the world position, so the item stays where the unit is.
		var obj = GameObjectUtility.AddChild(unit.gameObject, prefab);
		var tr = obj.transform;
		tr.localPosition = new Vector3(0f, _bodyRect.center.y, 0f);
		//カメラから向きがかわるのて、
		tr.parent = context.playArea.transform;
		tr.rotation = Quaternion.identity;
		
		if (_setting.useLookAt) {
			var look = obj.AddComponent<LookAt>();
			look.target = context.mainCamera.transform;
		}
		return obj;
	}
	
	/// <summary>
	/// 落下させるとき初速度を求める
	/// </summary>
	Vector3 CalculationInitialVelocity() {
		//真上をベースに360度回転させた向きに
		var angle = Quaternion.AngleAxis(Random.value * 360f, Vector3.up);
		// The yaw around the up axis is random, so forward becomes a horizontal direction scaled
		// by initialVelocity. For example, Random.value 0.25 gives 90 degrees, which turns (0,0,1)
		// into (1,0,0).
		return angle * Vector3.forward * _setting.initialVelocity;
	}

	/// <summary>
	/// Spawns one full power recovery item aimed only at target, without using the counters.
	/// </summary>
	public void ForceLoadFullPowerRecoveryItem(BattleUnit target) {
		//アイテムのないページの場合は、保障できないので戦闘開始より前に呼ぶ
		//Awaakeの場合はドロップアイテムを担当するコンポネネントが持つ
		//セ記定情報の(DropItemSetting)がnullなので仕方なくスタートで呼ぶ
		if (_setting == null) Start();
		if (_setting == null) return;
		
		// Replaces the cached candidate list so that CloneRecoveryItem can only pick target.
		_candidates = new List<BattleUnit>();
		_candidates.Add(target);
		CloneRecoveryItem(_setting.powerCompleteItemPrefab, RecoveryItemRangeTrigger.RecoveryItemType.Power, 1f);
	}
}
