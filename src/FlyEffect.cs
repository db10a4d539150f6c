/*
 * Keeps the unit's isAir flag in step with whether this effect object is active.
 */
using UnityEngine;

/// <summary>
/// 浮いているキャラエフェクト
/// </summary>
public class FlyEffect : UnitBaseBehaviour {

	void OnEnable () {
		// Until unitContext is set, the flag is skipped; OnInit then syncs it from
		// activeInHierarchy.
		if (unitContext == null) return;
		unitContext.parameter.isAir = true;
	}
	
	void OnDisable () {
		if (unitContext == null) return;
		unitContext.parameter.isAir = false;
	}

	protected override void OnInit() {
		unitContext.parameter.isAir = gameObject.activeInHierarchy;
	}
	
	/// <summary>
	/// 有効にするフラグを立てるだけ
	/// </summary>
	public void PrepareApply () {
		gameObject.SetActive(false);
		//オフでもAwakeは呼ばれるから、OnDisableのみは防げない。。。
		enabled = true;
	}
}
