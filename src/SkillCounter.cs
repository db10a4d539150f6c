/*
 * Gives back one skill use each time a random delay passes, and pauses while the unit is inactive.
 */
using UnityEngine;

/// <summary>
/// スキル回数回復処理
/// </summary>
public class SkillCounter : UnitBehaviour {

	private float _recoveryTime;
	
	protected override void OnInit() {
		unitContext.OnStartInactive += Stop;
		unitContext.OnFinishInactive += Resume;
		
		_recoveryTime = Time.time + DrawSkillRecoveryTime();
		// The component starts disabled, so counting begins only after Resume runs on
		// OnFinishInactive; Resume also draws a new delay.
		enabled = false;
	}
	
	void Update() {
		if (_recoveryTime > Time.time) return;
		
		var setting = context.setting;
		_recoveryTime = Time.time + DrawSkillRecoveryTime();
		unitContext.UpdateSkillCount(1);
	}

	/// <summary>
	/// 回数を減らさない状態を適用
	/// </summary>
	public void Stop() {
		enabled = false;
	}

	/// <summary>
	/// 回数を減らさない状態を解除
	/// </summary>
	public void Resume() {
		enabled = true;
		_recoveryTime = Time.time + DrawSkillRecoveryTime();
	}

	private float DrawSkillRecoveryTime() {
		// The delay is drawn between the AI setting's minimum and maximum, then adjusted by the
		// unit context's skill recovery time effect.
		var t = Random.Range(unit.aiSetting.skillRecoveryTimeMin, unit.aiSetting.skillRecoveryTimeMax);
		t = unitContext.ApplySkillRecoveryTimeEffect(t);
		return t;
	}
}
