/*
 * Drives a unit's short-range physical skill. Each idle frame it picks a target and walks toward
 * it through MoveActions until the target is in range. It then plays a ground skill or, for a
 * player facing an airborne target, launches a jump that becomes an air skill at the point of
 * closest approach. Animator states are bound to handlers in OnStart, so control passes between
 * OnFrameIdle, the jump physics handler and the finish callbacks as the animator changes state.
 * The attack range trigger fills _attackTargets between OnEnableMode and OnDisableMode, and the
 * air skill reads that set. Skill paths end in FinishSkill, which restores gravity and marks the
 * state Invoked so the next idle frame ends the mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShortPhysicSkillAI : SkillAI {
	public TargetRangeTrigger attackTargetRange;
	public TargetRangeTrigger airTargetRange;
	private MoveActions _moveActions;
	private DamageActions _damageActions;
	private float _attackRangeDistance;
	private float _airAttackRangeDistance;
	private float _attackPositionDifference;
	private float _startSkillLimitTime;
	private AISetting _setting;
	private bool _isJumping;
	private float _groundHeight;
	public float skillGravityScale;
	public float skillAirGravityScale;
	/// <summary>
	/// Units inside attackTargetRange that IsOthers accepts; filled by OnTargetEnter, emptied by
	/// OnTargetExit, OnRemoveUnit and each mode enable.
	/// </summary>
	private HashSet<BattleUnitBase> _attackTargets;
	/// <summary>
	/// Hashes of damage animation names with the "Base Layer." prefix, compared with the next
	/// state's nameHash in OnFinishJump.
	/// </summary>
	private HashSet<int> _damageAnimeHash;

	public ShortPhysicSkillAI()
	{
		this.skillGravityScale = 1f;
		// The air skill's gravity scale is half the ground skill's; SkillAir applies it and
		// FinishSkill puts gravity back to 1.
		this.skillAirGravityScale = 0.5f;
		this._attackTargets = new HashSet<BattleUnitBase>();
		this._damageAnimeHash = new HashSet<int>();
	}

	protected override void OnStart()
	{
		base.OnStart();
		base.AddAction("idle", new UnitActionHandler(this.OnFrameIdle));
		this._moveActions = base.AddActionsComponent<MoveActions>(false);
		this._moveActions.speed = this.battleContext.setting.AI.forwardVelocityWhenSkill;
		this._moveActions.isStopMove = new Func<bool>(this.IsStopMove);
		// Enter and frame do nothing; only the finish callback ends the ground skill.
		base.AddAutoDisableFlagAction("skill", new Action<AnimatorStateInfo>(UnitActionHandler.DoNothing), new Action(UnitActionHandler.DoNothing), new Action<AnimatorStateInfo>(this.OnFinishSkill));
		base.AddAction("skill_air", new UnitActionHandler(new Action<AnimatorStateInfo>(UnitActionHandler.DoNothing), new Action(UnitActionHandler.DoNothing), new Action<AnimatorStateInfo>(this.OnFinishSkillAir)));
		base.AddAction("jump", new UnitActionHandler(new Action<AnimatorStateInfo>(this.OnStartJump), new Action(UnitActionHandler.DoNothing), new Action(this.OnPhysicsFrameJump), new Action<AnimatorStateInfo>(this.OnFinishJump)));
		base.AddAction("fall", new UnitActionHandler(new Action(this.OnFrameFall)));
		this._damageActions = base.AddDamageActionsComponent();
		// Taking damage ends a running skill and the mode through OnStartDamage.
		this._damageActions.OnStart += delegate {
			this.OnStartDamage();
		};
		// Only players get skill super armor, at playerSuperArmorRate.
		if (base.unitContext.parameter.type == UnitType.Player) {
			this._damageActions.InitSkillSuperArmor(this.playerSuperArmorRate);
		}
		this._attackRangeDistance = this.attackTargetRange.distance;
		this._airAttackRangeDistance = this.airTargetRange.distance;
		this._setting = this.battleContext.setting.AI;
		this._groundHeight = this.battleContext.stage.groundLineHeight;
		// The prefix is added so the hashes match the full-path form that OnFinishJump compares
		// with next.nameHash.
		foreach (string current in UnitAI.damageAnimeNames) {
			this._damageAnimeHash.Add(Animator.StringToHash("Base Layer." + current));
		}
	}

	protected override void OnEnableMode()
	{
		base.OnEnableMode();
		// Clearing before Ready stops units from an earlier mode from counting as in range.
		this._attackTargets.Clear();
		this.attackTargetRange.Ready(new Action<BattleUnitBase>(this.OnTargetEnter), new Action<BattleUnitBase>(this.OnTargetExit));
	}

	protected override void OnDisableMode()
	{
		this.attackTargetRange.Suspend(new Action<BattleUnitBase>(this.OnTargetEnter), new Action<BattleUnitBase>(this.OnTargetExit));
	}

	/// <summary>
	/// The order of checks matters. A pending finish request is allowed first. A finished skill
	/// (Invoked) ends the mode, and a started skill waits. Only in Init or Moving does the unit
	/// search for a target and try to attack.
	/// </summary>
	private void OnFrameIdle()
	{
		if (base.existsFinishModeRequest) {
			base.AllowFinishMode();
			return;
		}
		if (this.state == SkillAI.State.Invoked) {
			base.FinishMode();
			return;
		}
		if (this.state == SkillAI.State.Started) {
			return;
		}
		// A target kept from an earlier frame is reused; a new one comes from a designated target,
		// an air-preferring search for players, or a ground-only search for others.
		if (this.targetUnit == null) {
			if (this.unitContext.shouldUseTargetUnit) {
				this.targetUnit = this.unit.helper.GetCurrentTargetUnitAtRegular();
			} else if (this.unitContext.parameter.type == UnitType.Player) {
				this.targetUnit = this.unit.helper.SearchTargetUnitPreferInAir();
			} else {
				this.targetUnit = this.unit.helper.SearchTargetUnitOnlyOnGround();
			}
		}
		if (this.targetUnit == null) {
			this.state = SkillAI.State.Invoked;
			base.FinishMode();
			return;
		}
		// A target already behind the unit is dropped, and the mode ends without a skill.
		if (this.IsPassOver()) {
			this.state = SkillAI.State.Invoked;
			base.FinishMode();
			return;
		}
		if (this.StartSkillIfPossible()) {
			return;
		}
		// Out of range, MoveActions moves toward the target until IsStopMove holds, and the next
		// idle frame tries the range test again.
		this._moveActions.StartAction(this.targetUnit);
		this.state = SkillAI.State.Moving;
	}

	/// <summary>
	/// Tests horizontal centre distance against the range plus half the target's box width. For
	/// example, with range 1.5 and target width 2 the skill starts when the distance is below 2.5.
	/// A player facing an airborne target uses the air range and jumps instead.
	/// </summary>
	private bool StartSkillIfPossible()
	{
		BoxCollider2D boxCollider2D = this.targetUnit.boxCollider2D;
		float distanceX = Mathf.Abs(this.unit.center.x - this.targetUnit.center.x);
		if (this.targetUnit.unitContext.parameter.isAir && this.unitContext.parameter.type == UnitType.Player) {
			if (distanceX < this._airAttackRangeDistance + boxCollider2D.size.x / 2f) {
				this.Jump();
				return true;
			}
		} else if (distanceX < this._attackRangeDistance + boxCollider2D.size.x / 2f) {
			this.Skill();
			return true;
		}
		return false;
	}

	private void Skill()
	{
		this.unit.component.selfEffect.gravityScale = this.skillGravityScale;
		this.unit.helper.SetAnimatorState(UnitAnimatorState.SkillOnGround);
		base.StartSkill();
		base.StartSkillMotion();
	}

	private void OnFinishSkill(AnimatorStateInfo next)
	{
		this.FinishSkill();
	}

	private void Jump()
	{
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Jump);
	}

	private void OnStartJump(AnimatorStateInfo prev)
	{
		if (this.unit.helper.IsPreserveDamageMotion()) {
			return;
		}
		BoxCollider2D boxCollider2D = this.targetUnit.boxCollider2D;
		Vector3 myCenter = this.unit.center;
		Vector3 targetCenter = this.targetUnit.center;
		// The aim point sits short of the target's centre on the facing side. For example, with
		// attack range 2, target width 1 and facing +x, the offset is 2/4 + 1/4 = 0.75.
		this._attackPositionDifference = Mathf.Sign(base.transform.localScale.x) * (this._attackRangeDistance / 4f + boxCollider2D.size.x / 4f);
		targetCenter.x -= this._attackPositionDifference;
		Vector3 toTarget = targetCenter - myCenter;
		Vector2 jumpVelocity = toTarget.normalized * this.battleContext.setting.AI.jumpVelocity;
		if (this.targetUnit.rigidbody2D != null) {
			Vector3 targetVelocity = this.targetUnit.rigidbody2D.velocity;
			// A fraction of the target's own velocity is added so the jump leads a moving target.
			Vector3 assistVelocity = targetVelocity * this.battleContext.setting.AI.jumpDirectionAssistRate;
			jumpVelocity += (Vector2)assistVelocity;
		}
		base.rigidbody2D.velocity = jumpVelocity;
		// The deadline is flight distance over jump speed; 6 units at speed 12 gives 0.5 s, after
		// which IsStartSkillAir forces the air skill.
		this._startSkillLimitTime = Time.time + toTarget.magnitude / this.battleContext.setting.AI.jumpVelocity;
		this.unitContext.parameter.isAir = true;
		this._isJumping = true;
		// StartSkill sets the state to Started, so OnFrameIdle stops searching for targets while
		// the unit is airborne.
		base.StartSkill();
	}

	private void OnPhysicsFrameJump()
	{
		// _isJumping is cleared by SkillAir and OnFinishJump, which stops this handler from
		// running after either of them.
		if (!this._isJumping) {
			return;
		}
		if (this.unit.helper.IsPreserveDamageMotion()) {
			return;
		}
		if (this.IsStartSkillAir()) {
			this.SkillAir();
			return;
		}
		// If the jump nearly stops without reaching the air skill, the unit goes back to idle and
		// the skill ends.
		if (base.rigidbody2D.velocity.sqrMagnitude > this._setting.velocityEpsilon) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;
		base.FinishSkill();
	}

	/// <summary>
	/// Returns true once the deadline passes. Otherwise it needs the target inside attackTargets,
	/// and it extrapolates the target's position relative to the attack point over one and two
	/// physics steps. For example, with relative x 1, closing speed -10 and step 0.02 the values
	/// are 0.8 and 0.6: still closing, so false. At 0.1 they are -0.1 and -0.3: the distance grows,
	/// so true.
	/// </summary>
	private bool IsStartSkillAir()
	{
		if (this._startSkillLimitTime < Time.time) {
			return true;
		}
		if (!this._attackTargets.Contains(this.targetUnit)) {
			return false;
		}
		Vector2 attackPoint = this.unit.center;
		attackPoint.x += this._attackPositionDifference;
		Vector2 relativePosition = (Vector2)this.targetUnit.center - attackPoint;
		Vector2 relativeVelocity;
		if (this.targetUnit.rigidbody2D != null) {
			relativeVelocity = this.targetUnit.rigidbody2D.velocity - base.rigidbody2D.velocity;
		} else {
			// A target without a rigidbody counts as standing still.
			relativeVelocity = -base.rigidbody2D.velocity;
		}
		Vector2 nextPosition = relativePosition + relativeVelocity * Time.fixedDeltaTime;
		Vector2 afterNextPosition = relativePosition + relativeVelocity * Time.fixedDeltaTime * 2f;
		return nextPosition.sqrMagnitude < afterNextPosition.sqrMagnitude;
	}

	private void SkillAir()
	{
		// Stopping the unit and clearing _isJumping hands control to the air skill animation,
		// under the air gravity scale.
		base.rigidbody2D.velocity = Vector2.zero;
		this._isJumping = false;
		this.unit.component.selfEffect.gravityScale = this.skillAirGravityScale;
		this.unit.helper.SetAnimatorState(UnitAnimatorState.SkillInAir);
		base.StartSkillMotion();
	}

	/// <summary>
	/// On leaving the jump, velocity is kept only when the next state is a damage animation with a
	/// non-zero knockback velocity; in every other case it is zeroed.
	/// </summary>
	private void OnFinishJump(AnimatorStateInfo next)
	{
		this._isJumping = false;
		if (this.unitContext.parameter.isDead) {
			base.rigidbody2D.velocity = Vector2.zero;
			return;
		}
		if (!this._damageAnimeHash.Contains(next.nameHash)) {
			base.rigidbody2D.velocity = Vector2.zero;
			return;
		}
		if (this.unitContext.parameter.knockBackInitialVelocity == Vector2.zero) {
			base.rigidbody2D.velocity = Vector2.zero;
		}
	}

	private void OnFinishSkillAir(AnimatorStateInfo next)
	{
		this.FinishSkill();
	}

	private void OnFrameFall()
	{
		// Landing requires near-zero speed and a height within groundColisionEpsilon of the ground
		// line; then the unit goes to idle and is marked grounded.
		if (base.rigidbody2D.velocity.sqrMagnitude > this._setting.velocityEpsilon) {
			return;
		}
		if (this.unit.height - this._groundHeight > this._setting.groundColisionEpsilon) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;
	}

	/// <summary>
	/// Resets gravity before the base cleanup. The base class's damage and finish-request paths
	/// call this override as well.
	/// </summary>
	protected override void FinishSkill()
	{
		this.unit.component.selfEffect.gravityScale = 1f;
		base.FinishSkill();
	}

	private bool IsStopMove()
	{
		// With no target, movement stops at once.
		if (this.targetUnit == null) {
			return true;
		}
		BoxCollider2D boxCollider2D = this.targetUnit.boxCollider2D;
		float distanceX = Mathf.Abs(this.unit.center.x - this.targetUnit.center.x);
		if (this.targetUnit.unitContext.parameter.isAir && this.unitContext.parameter.type == UnitType.Player) {
			// The stop distance scales the range by wide or tight factors from the AI settings,
			// then adds half the target's box width.
			return distanceX < this._airAttackRangeDistance * this._setting.wideSkillRangeStopMoveFactor + boxCollider2D.size.x / 2f;
		}
		return distanceX < this._attackRangeDistance * this._setting.tightSkillRangeStopMoveFactor + boxCollider2D.size.x / 2f;
	}

	private bool IsPassOver()
	{
		// Players advance toward +x and others toward -x. For example, an enemy at x=5 with its
		// target at x=7 gets (7-5)*-1 = -2, so the target counts as passed.
		float direction = this.unitContext.parameter.type == UnitType.Player ? 1f : -1f;
		float forwardDistance = (this.targetUnit.center.x - this.unit.center.x) * direction;
		return forwardDistance < 0f;
	}

	public override void OnDamage(AttackRangeTrigger trigger)
	{
		this._damageActions.StartAction(trigger);
	}

	public override void OnRemoveUnit(BattleUnitBase removedUnit)
	{
		// A removed unit is dropped from the in-range set so the air skill cannot aim at it.
		this.OnTargetExit(removedUnit);
	}

	private void OnTargetEnter(BattleUnitBase targetUnit)
	{
		if (this.unitContext.IsOthers(targetUnit)) {
			this._attackTargets.Add(targetUnit);
		}
	}

	private void OnTargetExit(BattleUnitBase targetUnit)
	{
		this._attackTargets.Remove(targetUnit);
	}
}
