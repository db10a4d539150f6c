/*
 * Fires a bullet at the owning unit's attack target each time the range is enabled, and does
 * nothing if there is no target. It aims the bullet, limits how far the aim points into or out of
 * the screen, and solves a launch angle when the bullet uses gravity. It then copies this range's
 * attack values and the target onto the bullet's BulletRangeTrigger.
 */
using UnityEngine;
using System;

public class BulletRangeLoader : UnitRange {

	/// <summary>
	/// Caps the camera-depth part of the aim at this fraction of its on-screen length.
	/// </summary>
	private const float velocityDirectionAdjustFactor = 0.2f;

	public float speed;
	public AttackRangeTrigger.TargetType targetType;

	public AttackRangeTrigger.DamageType damageType;

	public float motionTime;

	public int knockBackAngle;

	public float knockBackForce;

	public float attackFactor;

	public UnitBattleAttribute attackAttribute;

	public BadStatus badStatus;

	[Range(0.0f, 1.0f)]
	public float     badStatusProbability;

	public AttackRangeTrigger.HealBadStatus[] healBadStatus;

	public float     hitStopTime;

	public GameObject      hitEffect;

	public GameObject      bulletPrefab;
	public BulletRangeTrigger.BulletType bulletType;
	
	void OnEnable() {
		var target = unit.unitContext.parameter.attackTarget;
		if (target == null) {
			return;
		}

		// Spawned under the unit so the local position and scale copy this range's, then moved to
		// the unit's parent so it flies free of the unit.
		var clone               = GameObjectUtility.AddChild(unit.gameObject, bulletPrefab);
		var t                   = clone.transform;
		t.localPosition         = transform.localPosition;
		t.localScale            = transform.localScale;
		t.parent                = unit.transform.parent;

		var targetPosition = target.center;
		var v = targetPosition - this.transform.position;

		var cameraT   = unit.battleContext.mainCamera.transform;

		// In camera space z is depth. Example: a localV of (10, 0, 5) has an on-screen length of
		// 10 and a cap of 2, so z becomes 2.
		var localV = cameraT.InverseTransformDirection(v);

		var vLength = ((Vector2)localV).magnitude; var localVZDistance = Mathf.Abs(localV.z);
		if ( vLength * velocityDirectionAdjustFactor < localVZDistance) {
			localV.z = Mathf.Sign(localV.z) * vLength * velocityDirectionAdjustFactor;
		}

		v = cameraT.TransformDirection(localV);

		// Ballistic aim with horizontal distance d, height h, speed s and gravity g: gt is
		// g·d²/(2s²), and the tangent T of the launch angle solves gt·T² − d·T + gt + h = 0; the
		// minus root picks the flatter arc. Example: d 10, h 0, s 10, g 9.81 gives gt 4.905 and T
		// about 0.82, near 39 degrees.
		if (clone.rigidbody.useGravity) {
			float vxzSqrt = v.x * v.x + v.z * v.z;
			float vxz     = Mathf.Sqrt(vxzSqrt);
			float vy      = v.y;

			float gt      = -Physics.gravity.y * vxzSqrt / (2.0f * (speed * speed));

			float ty      = (vxz - Mathf.Sqrt(vxzSqrt - 4.0f * gt * (gt + vy))) / (2.0f * gt);


			// The horizontal unit direction with T as its vertical part, so its slope is the
			// launch angle; normalising and scaling gives the launch velocity.
			var bb        = new Vector3(v.x / vxz, ty, v.z / vxz);

			clone.rigidbody.velocity    = bb.normalized * speed;
		}
		else {
			clone.rigidbody.velocity    = v.normalized * speed;
		}
		// The bullet faces the unadjusted aim; Init then re-aligns its colliders.
		t.rotation              = Quaternion.LookRotation(v);
		clone.GetComponent<BattleBullet>().Init(unit.battleContext);

		var trigger = clone.GetComponentInChildren<BulletRangeTrigger>();
		trigger.target              = target;
		trigger.targetType          = this.targetType;
		trigger.damageType          = this.damageType;
		trigger.motionTime          = this.motionTime;
		trigger.knockBackAngle      = this.knockBackAngle;
		trigger.knockBackForce      = this.knockBackForce;
		trigger.attackFactor        = this.attackFactor;
		trigger.attackAttribute     = this.attackAttribute;
		trigger.badStatus			= this.badStatus;
		trigger.healBadStatus		= this.healBadStatus;
		trigger.badStatusProbability = this.badStatusProbability;
		trigger.hitStopTime         = this.hitStopTime;
		trigger.effect              = this.hitEffect;
		trigger.unit                = unit;

		trigger.bulletType			= this.bulletType;

		// With the GiveHitInvalid debug status set, the bullet flies but cannot hit.
		if (unit.unitContext.parameter.DebugStatus.GiveHitInvalid != null) {
			trigger.collider2D.enabled = false;
		}

		unit.unitContext.NoticeAttackMotion();
	}
}
