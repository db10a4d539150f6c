/*
 * Keeps the main camera shaking while at least one of these effects is enabled, tracking them in
 * the context's shared collection.
 */
using UnityEngine;

/// <summary>
/// カメラ画面のゆらゆらエフェクト
/// </summary>
public class ShakeCameraEffect : BattleBehaviour {

	void OnEnable () {
		if (context == null) return;
		
		context.enableShakeEffects.Add(this);
		context.mainCamera.shakeEffect = true;
	}
	
	void OnDisable () {
		if (context == null) return;
		
		context.enableShakeEffects.Remove(this);
		// Shaking stays on while another effect remains registered; for example, if two are active
		// and one is disabled, one remains.
		if (context.enableShakeEffects.Count > 0) return;
		context.mainCamera.shakeEffect = false;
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
