/*
 * Gathers a unit's presentation components and starts and stops them as a group. PrepareApply
 * finds the child effects and puts each into an inactive-but-enabled state. Start then initializes
 * whichever effects are assigned, creates a disabled DropItemLoader child and, for player units in
 * festival or joint battles, adds fever invincibility. EnableItemLoader and DisableItemLoader let
 * other components, such as the barrier, turn drops on and off.
 */
using UnityEngine;

/// <summary>
/// ユニットの演出をまとめるコンポネント
/// </summary>
public class UnitComponent : UnitBaseBehaviour {

	public CameraEffect cameraEffect;
	public ShakeCameraEffect shakeCameraEffect;
	public BattleUnitEffect selfEffect;
	public BattleUnitEffect targetEffect;
	public UltraSkillEffect ultraSkillEffect;
	public FlyEffect flyEffect;
	
	private DropItemLoader _itemLoader;
	public DropItemLoader itemLoader { get { return _itemLoader; } }

	void Start() {

		if (unit == null) return;

		//アタッチされている範囲だけ処理すれる
		if (selfEffect != null) selfEffect.Init(unit);
		if (targetEffect != null) targetEffect.Init(context);
		if (cameraEffect != null) cameraEffect.mainCamera = context.mainCamera;
		if (shakeCameraEffect != null) shakeCameraEffect.Init(context);
		if (ultraSkillEffect != null) ultraSkillEffect.Init(unit);
		if (flyEffect != null) flyEffect.Init(unit);
		
		//アイテムドロップ
		_itemLoader = GameObjectUtility.AddChild<DropItemLoader>("Item Loader", gameObject);
		_itemLoader.Init(unit);
		_itemLoader.enabled = false;

		//フィーバー無敵処理
		//ファイヤーチームのみ
		if (unit.unitContext.parameter.type == UnitType.Player) {
			if (context.battleType == BattleType.Festival || context.battleType == BattleType.JointBattle) {
				//無敵処理を追加
				unit.gameObject.AddComponent<InvincibleFeverMode>().Init(unit);
			}
		}
	}

	public void EnableItemLoader() {
		if (_itemLoader == null) return;
		
		_itemLoader.enabled = true;
	}

	public void DisableItemLoader() {
		if (_itemLoader == null) return;
		
		_itemLoader.enabled = false;
	}

	//自身のエフェクトスタート処理
	public void StartSelfEffect() {
		selfEffect.Start();
	}

	//自身のエフェクトストップ処理
	public void StopSelfEffect() {
		selfEffect.Finish();
	}

	//必殺スキルエフェクト開始
	public void StartUltraSkillEffect(BattleUnitBase target) {
		//ターゲットを必殺演出の必要なIDとして持っておく
		ultraSkillEffect.targetUnit = target;
		//演出を有効に
		ultraSkillEffect.gameObject.SetActive(true);
		cameraEffect.gameObject.SetActive(true);
		selfEffect.Start();
		// The target effect runs only when both it and a target exist. The calls above expect
		// ultraSkillEffect, cameraEffect and selfEffect to be assigned.
		if (targetEffect == null || target == null) return;
		targetEffect.Start(target);
	}

	//必殺スキルエフェクト終了
	public void StopUltraSkillEffect() {
		//演出を無効に
		ultraSkillEffect.gameObject.SetActive(false);
		cameraEffect.gameObject.SetActive(false);
		selfEffect.Finish();
		if (targetEffect == null) return;
		targetEffect.Finish();
	}

	/// <summary>
	/// 事前にキャッシュしていた値だけ取り出す
	/// </summary>
	public void PrepareApply () {
		// The component's own object is activated first so its children can be found. Each child's
		// PrepareApply then deactivates its object but leaves the component enabled, ready for
		// later activation.
		gameObject.SetActive(true);
		var camera = GetComponentInChildren<CameraEffect>();
		if (camera != null) {
			cameraEffect = camera;
			camera.PrepareApply();
		}
		var shake = GetComponentInChildren<ShakeCameraEffect>();
		if (shake != null) {
			shakeCameraEffect = shake;
			shake.PrepareApply();
		}
		if (selfEffect != null) selfEffect.PrepareApply();
		if (targetEffect != null) targetEffect.PrepareApply();

		var cutin = GetComponentInChildren<UltraSkillEffect>();
		if (cutin != null) {
			ultraSkillEffect = cutin;
			cutin.PrepareApply();
		}

		var fly = GetComponentInChildren<FlyEffect>();
		if (fly != null) {
			flyEffect = fly;
			fly.PrepareApply();
		}
	}
}
