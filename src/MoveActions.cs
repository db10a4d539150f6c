/*
 * Walks a unit toward a target through the "forward" animation state. StartActionIfPossible or
 * StartAction picks a target and enters Forward unless that target is already less than 0.5 ahead.
 * Each physics frame then sets the velocity in the facing direction until isStopMove returns true,
 * maxDistance from the start is passed, or the target is too near. StopMove returns the unit to
 * idle, clears the target and raises OnFinish. With the default isStopMove, which returns true, a
 * walk stops on its first physics frame unless another function is assigned.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class MoveActions : UnitActionsComponent
{
	public float	speed;
	public Func<bool> isStopMove = EmptyFunction;
	public float	maxDistance = float.PositiveInfinity;
	protected BattleUnitBase targetUnit;

	private float	_startPosition;
	private bool	_isMoving;
	
	private HashSet<int> _damageAnimeHash = new HashSet<int>();
	
	public event Action OnStart;
	public event Action OnFinish;
	
	protected override void OnInit()
	{
		AddAction("forward", new UnitActionHandler(OnStartForward, OnFrameForward, OnPhysicsFrameForward, OnFinishForward));
		// Full-path hashes with the base layer prefix, so they can be compared with the next
		// state's nameHash when the walk ends.
		foreach (string name in UnitAI.damageAnimeNames) { _damageAnimeHash.Add(Animator.StringToHash("Base Layer." + name)); }
	}
	
	public bool StartActionIfPossible()
	{
		if (targetUnit == null)
		{
			SearchTarget();
			if (targetUnit == null)
			{
				return false;
			}
		}
		StartAnimation();
		return true;
	}
	
	public void StartAction(BattleUnitBase target)
	{
		targetUnit = target;
		StartAnimation();
	}
	
	private void StartAnimation()
	{
		unit.helper.LookAtRegular();
		if (IsTooNear())
		{
			// A target that is too near, or missing, is dropped and the Forward state is not
			// entered.
			targetUnit = null;
			return;
		}
		unit.helper.SetAnimatorState(UnitAnimatorState.Forward);
	}
	
	protected virtual void SearchTarget()
	{
		if (unitContext.shouldUseTargetUnit)
		{
			targetUnit = unit.helper.GetCurrentTargetUnitAtRegular();
		}
		else
		{
			targetUnit = unit.helper.SearchTargetUnitPreferOnGround();
		}
	}

	void OnStartForward(AnimatorStateInfo info)
	{
		_startPosition = transform.position.x;
		_isMoving = true;
		if(OnStart != null) { OnStart(); }
	}
	
	void OnFrameForward()
	{
		if (targetUnit == null)
		{
			StopMove();
		}
	}
	
	void OnPhysicsFrameForward()
	{
		if (!_isMoving) { return; }
		// While the damage motion is kept, the velocity is left alone and no stop check runs.
		if (unit.helper.IsPreserveDamageMotion()) { return; }
		if (isStopMove())
		{
			StopMove();
			return;
		}
		if (Mathf.Abs(transform.position.x - _startPosition) > maxDistance)
		{
			StopMove();
			return;
		}
		if (IsTooNear())
		{
			StopMove();
			return;
		}
		// The sign of the x scale gives the facing. Example: a speed of 3 with a scale of -1 gives
		// -3 before the move velocity effect is applied.
		float velocityX = Mathf.Sign(transform.localScale.x) * speed;
		velocityX = unitContext.ApplyMoveVelocityEffect(velocityX);
		rigidbody2D.velocity = new Vector2(velocityX, 0);
	}
	
	void StopMove()
	{
		_isMoving = false;
		unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		rigidbody2D.velocity = Vector2.zero;
		targetUnit = null;
		if(OnFinish != null) { OnFinish(); }
	}
	
	void OnFinishForward(AnimatorStateInfo next)
	{
		_isMoving = false;
		
		if (unitContext.parameter.isDead)
		{
			rigidbody2D.velocity = Vector2.zero;
			return;
		}

		// The velocity is zeroed unless the next state is a damage state and a knockback initial
		// velocity is set; in that case it is left as it is.
		if (!_damageAnimeHash.Contains(next.nameHash))
		{
			rigidbody2D.velocity = Vector2.zero;
			return;
		}
		
		if (unitContext.parameter.knockBackInitialVelocity == Vector2.zero)
		{
			rigidbody2D.velocity = Vector2.zero;
		}
	}

	bool IsTooNear()
	{
		if (targetUnit == null)
		{
			targetUnit = unit.helper.SearchTargetUnitPreferOnGround();
			// No target at all counts as too near, so no walk starts or continues.
			if (targetUnit == null) { return true; }
		}
		// The distance is signed along the facing, so a target behind gives a negative value and
		// counts as too near. Example: facing right at x 4.7 with the target at 5 gives 0.3, which
		// is too near.
		float distance = (targetUnit.center.x - unit.center.x) * Mathf.Sign(transform.localScale.x);

		return distance < 0.5f;
	}

	static bool EmptyFunction()
	{
		return true;
	}
}
