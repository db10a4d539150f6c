/*
 * Drives the presentation of a unit's special skill. When enabled, it sets a camera close-up; it
 * builds a cut-in from a prefab; and it switches background effects into and back out of the
 * other-world state. The public startCutin and finishOtherWorld switches are polled every frame,
 * and _inOtherWorld makes each transition run at most once per entry. Init must run before the
 * object is enabled, because OnEnable uses the cached battle context. OnDisable undoes the camera
 * state and destroys the cut-in instance.
 */
using UnityEngine;
using System;

/// <summary>
/// 必殺スキル演出
/// </summary>
public class UltraSkillEffect : MonoBehaviour {

	/// <summary>
	/// CutInEffectのPrefab
	/// </summary>
	public GameObject cutinPrefab;
	/// <summary>
	/// 必殺スキルの立ち絵
	/// </summary>
	public Sprite cutinImage;
	/// <summary>
	/// 必殺スキル名の画像
	/// </summary>
	public Sprite skillNameImage;
	/// <summary>
	/// 必殺スキル名(文字)
	/// </summary>
	public string skillName;
	/// <summary>
	/// 必殺スキルサブ名(文字)
	/// </summary>
	public string skillSubName;
	/// <summary>
	/// カットインを開始させるスイッチ
	/// </summary>
	public bool startCutin;
	/// <summary>
	/// 異世界に移るエフェクトを解除させるスイッチ
	/// </summary>
	public bool finishOtherWorld;
	/// <summary>
	/// 背景変化エフェクトのオンオフを切り替えるGameObject
	/// </summary>
	public GameObject[] otherWorldlyEffects;
	
	//ユニットへの参照
	private BattleUnitBase _unit;

	//ターゲットユニットへの参照
	private BattleUnitBase _targetUnit;
	/// <summary>
	/// ターゲットユニットのセッター
	/// </summary>
	public BattleUnitBase targetUnit { set { _targetUnit = value; } }

	//バトルコンテキストへの参照
	private BattleContext _battleContext;
	//インスタンスにしたCutinEffectへの参照
	private GameObject _cutinObject;
	//メインカメラへの参照
	private BattleCamera _mainCamera;

	//変化した異世界に立っているかどうか
	private bool _inOtherWorld;

	//演出が終了したときのイベント
	public event Action OnFinishCutin;

	#region BattleUnitから必殺スキル演出時にInitを用いて呼ばれる初期化処理
	//初期化処理
	public void Init(BattleUnitBase unit) {
		_unit = unit;
		_battleContext = _unit.battleContext;
		_mainCamera = _battleContext.mainCamera;
	}
	#endregion


	void Update () {

		// A switch that stays true is checked every frame, and the _inOtherWorld guard makes the
		// repeated calls return early.
		if(startCutin) {
			StartCutin();
		}

		if (finishOtherWorld) {
			FinishOtherWorld();
		}
	}

	#region 必殺スキル演出開始・終了
	//必殺スキル演出開始
	void OnEnable() {
		
		//カメラに必殺スキル演出開始を通知
		_battleContext.mainCamera.SetTargetUnit(_unit);
		_battleContext.mainCamera.closeUp = true;
	}
	#endregion

	/// <summary>
	/// カットイン開始
	/// </summary>
	public void StartCutin()  {
		//すでにカットインが始まっているか確認
		if (_inOtherWorld) {
			return;
		}
		// The flag is set before anything is built, so any further call in the same activation
		// returns at once.
		_inOtherWorld = true;

		//CutinEffectを生成
		var parent = _battleContext.surfaceEffectCamera;
		//カットインが毎回変わるので
		_cutinObject= GameObjectUtility.AddChild(parent, cutinPrefab);
		
		var effect = _cutinObject.GetComponent<CutinEffect>();
		effect.cutinImage.sprite = cutinImage;
		effect.skillName.sprite = skillNameImage;
		// The labels are touched only when a skill name is given. Without a sub-name, the sub
		// label is hidden and its parent is shifted by NoSubHeight.
		if (!string.IsNullOrEmpty(skillName)) {
			effect.skillLabel.text = skillName;
			if (!string.IsNullOrEmpty(skillSubName)) {
				effect.skillSubLabel.text = skillSubName;
				effect.skillSubLabel.gameObject.SetActive(true);
				effect.skillSubLabel.transform.parent.transform.localPosition = Vector3.zero;
			} else {
				effect.skillSubLabel.gameObject.SetActive(false);
				effect.skillSubLabel.transform.parent.transform.localPosition = new Vector3(0f, effect.NoSubHeight, 0f);
			}
		}

		//異世界に行くエフェクトを追加
		_battleContext.NoticeMoveAnotherWorld();
		
		foreach (var obj in otherWorldlyEffects){
			obj.SetActive(true);
		}
	}

	/// <summary>
	/// カットイン終了
	/// </summary>
	void FinishOtherWorld() {
		//もとの世界に戻っていないか
		if (!_inOtherWorld) {
			return;
		}
		_inOtherWorld = false;

		//バトルコンテキストへ異世界から戻ってきたことを通知
		_battleContext.NoticeComeBackAnoterWorld();
		
		//異世界にいることを表すエフェクト停止
		foreach (var obj in otherWorldlyEffects){
			obj.SetActive(false);
		}
	}

	/// <summary>
	/// 必殺特技のモーション開始時に呼ばれる
	/// </summary>
	public void OnStartMotion() {
		
		//クローズアップを解除
		_mainCamera.closeUp = false;
		
		//ターゲットにカメラをセット
		if (_targetUnit == null) {
			return;
		}
		
		// Frames the user together with the target; without a target, only the close-up is
		// cleared.
		_mainCamera.SetTargetUnit(_unit, new BattleUnitBase[]{_targetUnit});
	}

	/// <summary>
	/// 無効時に呼ばれる処理。
	/// アニメーション終了後に必殺スキル演出を終了する。
	/// </summary>
	void OnDisable () {
		// Returns from the other world first, so the context gets the come-back notice even if the
		// switch was never set.
		FinishOtherWorld();
		
		_targetUnit = null;
		_mainCamera.UnsetTargetUnit(_unit);
		_mainCamera.closeUp = false;
		_mainCamera.enableFreeMove = false;

		//ここで削除
		Destroy(_cutinObject);
		_cutinObject = null;
	}

	/// <summary>
	/// Prepares the apply.
	/// </summary>
	public void PrepareApply () {
		gameObject.SetActive(false);
		enabled = true;
	}
}
