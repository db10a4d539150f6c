/*
 * Builds a boss part's overlays when it starts: an HP bar at the top position if the battle
 * settings hold an hpBar setting, and a target mark at the center if the part is an enemy and a
 * target mark prefab is set. Each is added as a child and initialised with the unit.
 */
using UnityEngine;

public class BossPartEffect : UnitEffect {
	private BattleBossPart _part;

	protected override void OnStart ()
	{
		// The as-cast leaves _part null when the unit is not a BattleBossPart.
		_part = this.unit as BattleBossPart;

		if (context.setting.hpBar != null)
		{
			hpBarObject = GameObjectUtility.AddChild (gameObject, context.setting.hpBar.bossPartHpBarPrefab);
			hpBarObject.transform.localPosition = CalcLocalPosition (UnitEffect.Position.Top);
			HpBar hpBar = hpBarObject.GetComponent<HpBar> ();
			hpBar.Init (unit);
		}

		// ターゲットマーク表示
		if (unitContext.parameter.type == UnitType.Enemy && context.setting.targetUnit.targetMarkPrefab != null)
		{
			targetMarkObject = GameObjectUtility.AddChild (gameObject, context.setting.targetUnit.targetMarkPrefab);
			targetMarkObject.transform.localPosition = CalcLocalPosition (UnitEffect.Position.Center);
			TargetMarkEffect targetMark = targetMarkObject.GetComponent<TargetMarkEffect> ();
			targetMark.Init (unit);
		}
	}
}
