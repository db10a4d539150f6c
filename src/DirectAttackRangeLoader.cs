/*
 * When enabled, spawns rangePrefab as a child of the unit's attack target and places it there. It
 * then moves the range under the target's parent and copies every configured attack setting onto
 * the DirectAttackRangeTrigger inside it. effectType chooses which auto-destroy component is
 * added, and Ground attacks are flattened to y = 0. It ends by telling the unit that an attack
 * motion started.
 */
using UnityEngine;

public class DirectAttackRangeLoader : UnitRange 
{
	public enum EffectType
	{
		Particle,
		Animation,
	}

	public enum DirectAttackType
	{
		MustHit,
		Ground,
	}

	public DirectAttackType directAttackType;
	public EffectType effectType;

	public AttackRangeTrigger.TargetType targetType;
	public AttackRangeTrigger.DamageType damageType;
	public float motionTime;
	public int knockBackAngle;
	public float knockBackForce;
	public float attackFactor;
	public UnitBattleAttribute attackAttribute;
	public BadStatus badStatus;
	[Range(0,1)]
	public float badStatusProbability;
	public AttackRangeTrigger.HealBadStatus[] healBadStatus;
	public float hitStopTime;
	public GameObject hitEffect;
	public GameObject rangePrefab;
	
	private void OnEnable()
	{
		// unit comes from UnitRange and is filled in by UnitCollider.Start.
		var target	= unit.unitContext.parameter.attackTarget;

		var obj = GameObjectUtility.AddChild(target.gameObject, rangePrefab);

		var trans = obj.transform;
		// Offset equals this loader's local position plus the target collider's center. For
		// example, (1, 0.5) plus a center of (0, 0.8) gives (1, 1.3).
		var pos = transform.localPosition;
		pos += (Vector3) target.boxCollider2D.center;
		trans.localPosition = pos;
		var scale = transform.localScale;
		// The x scale is negated to mirror the range horizontally.
		scale.x *= -1;
		trans.localScale = scale;
		trans.rotation = transform.localRotation;
		// Setting Transform.parent keeps the world position, so the range stays where it was
		// placed but no longer moves with the target.
		trans.parent = target.parent;

		if (directAttackType == DirectAttackType.Ground)
		{
			pos = trans.localPosition;
			// Ground attacks are pinned to y = 0 in the new parent's space.
			pos.y = 0;
			trans.localPosition = pos;
		}

		if (effectType == EffectType.Particle)
			obj.AddComponent<AutoDestoryParticle>();
		else
			obj.AddComponent<AutoDestoryAnimation>();
		
		var trigger = obj.GetComponentInChildren<DirectAttackRangeTrigger>();
		trigger.target					= target;
		trigger.targetType				= targetType;
		trigger.damageType				= damageType;
		trigger.motionTime				= motionTime;
		trigger.knockBackAngle			= knockBackAngle;
		trigger.knockBackForce			= knockBackForce;
		trigger.attackFactor			= attackFactor;
		trigger.attackAttribute			= attackAttribute;
		trigger.badStatus				= badStatus;
		trigger.healBadStatus 			= healBadStatus;
		trigger.badStatusProbability	= badStatusProbability;
		trigger.hitStopTime				= hitStopTime;
		trigger.effect					= hitEffect;
		trigger.unit					= unit;	// 自分への当たり判定付加用

		// When GiveHitInvalid is set, the range's collider is turned off so it cannot hit
		// anything.
		if( unit.unitContext.parameter.DebugStatus.GiveHitInvalid != null )
		{
			trigger.collider2D.enabled = false;
		}
		
		// 攻撃モーション開始を通知
		unit.unitContext.NoticeAttackMotion();
	}
}
