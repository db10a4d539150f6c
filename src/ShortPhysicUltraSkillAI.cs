/*
 * Runs a short-range ultra skill. The idle handler steps the base UltraSkillAI states from target
 * search through cutin, attack animation and finish. The warp spacing comes from the attack range
 * trigger's box.
 */
using System;
using UnityEngine;

public class ShortPhysicUltraSkillAI : UltraSkillAI {
	public TargetRangeTrigger attackTargetRange;

	protected override void OnStart()
	{
		base.OnStart();
		base.AddAction("idle", new UnitActionHandler(this.OnFrameIdle));
		base.AddAutoDisableFlagAction("ultraskill_start", new Action<AnimatorStateInfo>(UnitActionHandler.DoNothing), new Action(UnitActionHandler.DoNothing), new Action<AnimatorStateInfo>(this.OnFinishUltraSkillStart));
		base.AddAutoDisableFlagAction("ultraskill", new Action<AnimatorStateInfo>(UnitActionHandler.DoNothing), new Action(UnitActionHandler.DoNothing), new Action<AnimatorStateInfo>(this.OnFinishUltraSkill));
	}

	private void OnFrameIdle()
	{
		// Init with no target sets Invoked, and a later idle frame ends the mode; Started requests
		// the attack animation.
		switch (this.state) {
		case UltraSkillAI.State.Init:
			this.SearchOthersTarget();
			if (this.targetUnit == null) {
				this.state = UltraSkillAI.State.Invoked;
				return;
			}
			this.StartUltraSkill();
			break;
		case UltraSkillAI.State.Cutin:
			this.CheckCutinFinish();
			break;
		case UltraSkillAI.State.Started:
			this.UltraSkill();
			break;
		case UltraSkillAI.State.Invoked:
			base.FinishMode();
			break;
		}
	}

	/// <summary>
	/// Right edge of the range box, minus the target's centre x, plus the target's half width, less
	/// 0.1. For example, range centre 1 and width 2 with target centre 0 and width 1 gives
	/// 1+1-0+0.5-0.1 = 2.4.
	/// </summary>
	protected override float CalcInitialDistance()
	{
		BoxCollider2D boxCollider2D = this.attackTargetRange.boxCollider2D;
		BoxCollider2D boxCollider2D2 = this.targetUnit.boxCollider2D;
		return boxCollider2D.center.x + boxCollider2D.size.x / 2f - boxCollider2D2.center.x + boxCollider2D2.size.x / 2f - 0.1f;
	}
}
