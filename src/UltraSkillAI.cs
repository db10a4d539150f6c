/*
 * Base for ultra skills. On start it picks a target, moves the caster to a fixed spacing from it,
 * freezes every unit outside the involved set, and plays either a start animation or a timed
 * cutin. State moves Init, then Cutin (timer path only), then Started, then Invoked, driven by a
 * subclass's idle handler. The finish callback releases frozen units, may spawn a timed field and
 * pushes moved units back inside the stage walls. _involvedUnits is built in StopOthers, used by
 * the another-world hide handler and nulled by ResumeOthers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UltraSkillAI : UnitAI {
	public enum WarpType {
		OneToOne,
		OneToMany
	}

	public enum FieldSkillTargetType {
		WithinAll,
		WithinOthers,
		WithinOurs
	}

	public UltraSkillAI.WarpType warpType;
	public FieldType fieldSkill;
	public UltraSkillAI.FieldSkillTargetType fieldSkillTarget;
	public float fieldSkillEffectiveTime = 20f;
	[Range(0f, 1f)]
	public float poisonDamegeFactor = 0.01f;
	[Range(0f, 1f)]
	public float windSpeedFactor = 0.5f;
	public int lavaDamage = 50;
	public float holyLightRecoveryGap = 3f;
	[Range(0f, 1f)]
	public float holyLightRecoveryFactor = 0.03f;
	public float gravityForceFactor = 2f;
	[Range(0f, 1f)]
	public float criticalProbability = 0.05f;
	protected BattleUnitBase targetUnit;
	protected UltraSkillAI.State state;
	private UltraSkillEffect _ultraSkillEffect;
	private BattleStage _battleStage;
	private Vector3 _myOriginalPosition;
	private Vector3 _targetOriginalPosition;
	private float _cutinFinishTime;
	private AISetting _setting;
	/// <summary>
	/// The caster plus the units forced idle in StopOthers; everyone else is stopped or hidden.
	/// </summary>
	private HashSet<BattleUnitBase> _involvedUnits;

	protected enum State {
		Init,
		Cutin,
		Started,
		Invoked
	}

	protected override void OnStart()
	{
		base.OnStart();
		UnitComponent component = this.unit.component;
		this._ultraSkillEffect = component.ultraSkillEffect;
		this._battleStage = this.battleContext.stage;
		this._setting = this.battleContext.setting.AI;
	}

	protected override void OnEnableMode()
	{
		base.OnEnableMode();
		this.state = UltraSkillAI.State.Init;
		this.battleContext.OnMoveAnotherWorld += new Action(this.OnMoveAnotherWorld);
		this.battleContext.OnComeBackAnoterWorld += new Action(this.OnComeBackAnoterWorld);
	}

	protected override void OnDisableMode()
	{
		// Delegates built from the same method and instance compare equal, so these lines remove
		// the handlers added on enable.
		this.battleContext.OnMoveAnotherWorld -= new Action(this.OnMoveAnotherWorld);
		this.battleContext.OnComeBackAnoterWorld -= new Action(this.OnComeBackAnoterWorld);
	}

	/// <summary>
	/// Uses a designated target when unitContext asks for one, otherwise the nearest unit among
	/// others; the result may be null.
	/// </summary>
	protected void SearchOthersTarget()
	{
		if (this.unitContext.shouldUseTargetUnit) {
			this.targetUnit = this.unit.helper.GetCurrentTargetUnitAtRegular();
		}
		else {
			this.targetUnit = this.unit.helper.SearchNearestInOthers();
		}
	}

	protected void SearchLowestHpTarget()
	{
		this.targetUnit = this.unit.helper.SearchLowestHpInOurs();
	}

	protected void StartUltraSkill()
	{
		this.unit.helper.LookAtRegular();
		if (this.targetUnit != null) {
			this.AdjustUnitPosition();
		}
		this.StopOthers();
		this.unit.component.StartUltraSkillEffect(this.targetUnit);
		this.unit.voice.PlayUltraSkillVoice();
		// The animation path relies on the subclass's ultraskill_start finish callback to reach
		// Started. The cutin path waits for CheckCutinFinish, with a deadline of now plus
		// cutinDuration.
		if (this.unit.animationSetting.useUltraSkillAnimation) {
			this.unit.helper.SetAnimatorState(UnitAnimatorState.UltraSkillStart);
		}
		else {
			this._ultraSkillEffect.StartCutin();
			this.state = UltraSkillAI.State.Cutin;
			this._cutinFinishTime = Time.time + this.unit.animationSetting.cutinDuration;
		}
		this.unitContext.NoticeStartUltraSkill(this.targetUnit, this.unit.aiSetting.ultraSkillUsePower, this.criticalProbability);
	}

	/// <summary>
	/// A non-boss target is moved to y=0 at the caster's z and stopped; boss parts stay put. The
	/// caster keeps its y and z and is placed CalcInitialDistance to the left of the target. For
	/// example, target x 10 with distance 2.4 puts the caster at 7.6.
	/// </summary>
	private void AdjustUnitPosition()
	{
		this._myOriginalPosition = this.unit.playAreaPosition;
		this._targetOriginalPosition = this.targetUnit.playAreaPosition;
		Vector3 centralPosition = this._targetOriginalPosition;
		if (!this.targetUnit.IsBossPart) {
			centralPosition.y = 0f;
			centralPosition.z = this._myOriginalPosition.z;
			this.targetUnit.playAreaPosition = centralPosition;
			this.targetUnit.rigidbody2D.velocity = Vector2.zero;
		}
		this._myOriginalPosition.x = centralPosition.x - this.CalcInitialDistance();
		this.unit.playAreaPosition = this._myOriginalPosition;
	}

	private void StopOthers()
	{
		this._involvedUnits = new HashSet<BattleUnitBase> {
			this.unit
		};
		// OneToOne forces only the target idle, if there is one; OneToMany forces every unit from
		// GetOhters idle.
		if (this.warpType == UltraSkillAI.WarpType.OneToOne) {
			if (this.targetUnit != null) {
				this._involvedUnits.Add(this.targetUnit);
				this.targetUnit.brain.EnableForceIdle();
			}
		}
		else {
			foreach (BattleUnitBase current in this.unit.helper.GetOhters()) {
				this._involvedUnits.Add(current);
				current.brain.EnableForceIdle();
			}
		}
		this.battleContext.StopEveryoneBut(this._involvedUnits);
	}

	private void OnMoveAnotherWorld()
	{
		this.battleContext.HideEveryoneBut(this._involvedUnits);
	}

	/// <summary>
	/// Default spacing for the warp; subclasses override it.
	/// </summary>
	protected virtual float CalcInitialDistance()
	{
		return 1f;
	}

	protected void CheckCutinFinish()
	{
		// Nothing happens until the cutin deadline has passed.
		if (this._cutinFinishTime > Time.time) {
			return;
		}
		this.OnFinishUltraSkillStart();
	}

	protected void OnFinishUltraSkillStart(AnimatorStateInfo next)
	{
		this.OnFinishUltraSkillStart();
	}

	private void OnFinishUltraSkillStart()
	{
		this._ultraSkillEffect.OnStartMotion();
		this.state = UltraSkillAI.State.Started;
	}

	protected void UltraSkill()
	{
		this.unit.helper.SetAnimatorState(UnitAnimatorState.UltraSkillAttack);
	}

	private void OnComeBackAnoterWorld()
	{
		this.battleContext.ShowEveryone();
		this.battleContext.ResumeEveryone();
	}

	protected void OnFinishUltraSkill(AnimatorStateInfo next)
	{
		// RevertUnitPosition runs before targetUnit is cleared because it reads the target.
		// Invoked lets the next idle frame end the mode.
		this.unitContext.NoticeFinishAttack();
		this.ResumeOthers();
		this.unit.component.StopUltraSkillEffect();
		if (this.fieldSkill != FieldType.None) {
			this.StartFieldSkill();
		}
		this.state = UltraSkillAI.State.Invoked;
		this.RevertUnitPosition();
		this.targetUnit = null;
	}

	/// <summary>
	/// Ice, poison, wind and lava fields are placed on the stage; holy light and black hole are
	/// added as components on this unit. Wind always targets the opposing side and holy light this
	/// unit's own side, whatever fieldSkillTarget says.
	/// </summary>
	private void StartFieldSkill()
	{
		switch (this.fieldSkill) {
		case FieldType.Ice:
		{
			IceField iceField = this.battleContext.stage.SetField<IceField>();
			iceField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetType());
			break;
		}
		case FieldType.Poison:
		{
			PoisonField poisonField = this.battleContext.stage.SetField<PoisonField>();
			poisonField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetType(), this.poisonDamegeFactor);
			break;
		}
		case FieldType.Wind:
		{
			WindField windField = this.battleContext.stage.SetField<WindField>();
			windField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetTypeOthers(), this.windSpeedFactor);
			break;
		}
		case FieldType.Lava:
		{
			LavaField lavaField = this.battleContext.stage.SetField<LavaField>();
			lavaField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetType(), this.lavaDamage);
			break;
		}
		case FieldType.HolyLight:
		{
			HolyLightField holyLightField = base.gameObject.AddComponent<HolyLightField>();
			holyLightField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetTypeOurs(), this.holyLightRecoveryGap, this.holyLightRecoveryFactor);
			break;
		}
		case FieldType.BlackHole:
		{
			GravityForceField gravityForceField = base.gameObject.AddComponent<GravityForceField>();
			gravityForceField.Init(this.battleContext, this.fieldSkillEffectiveTime, this.GetFieldTargetType(), this.gravityForceFactor);
			break;
		}
		}
	}

	private FieldTargetType GetFieldTargetType()
	{
		switch (this.fieldSkillTarget) {
		case UltraSkillAI.FieldSkillTargetType.WithinOthers:
			return this.GetFieldTargetTypeOthers();
		case UltraSkillAI.FieldSkillTargetType.WithinOurs:
			return this.GetFieldTargetTypeOurs();
		// WithinAll, and any other value, affects both sides.
		default:
			return FieldTargetType.Both;
		}
	}

	private FieldTargetType GetFieldTargetTypeOthers()
	{
		// Sides are relative to the caster: a player's opposing side is Others, while a
		// non-player's opposing side is Ours.
		if (this.unitContext.parameter.type == UnitType.Player) {
			return FieldTargetType.Others;
		}
		return FieldTargetType.Ours;
	}

	private FieldTargetType GetFieldTargetTypeOurs()
	{
		if (this.unitContext.parameter.type == UnitType.Player) {
			return FieldTargetType.Ours;
		}
		return FieldTargetType.Others;
	}

	private void ResumeOthers()
	{
		foreach (BattleUnitBase current in this._involvedUnits) {
			// The caster is skipped because it was never forced idle.
			if (!(current == this.unit)) {
				current.brain.DisableForceIdle();
			}
		}
		this._involvedUnits = null;
	}

	private void RevertUnitPosition()
	{
		// The caster is always pulled inside the walls. OneToMany also pulls in other non-boss
		// units except the target. A non-boss target first gets back its saved z.
		this.MoveInsideWall(this.unit);
		if (this.warpType == UltraSkillAI.WarpType.OneToMany) {
			foreach (BattleUnitBase current in this.unit.helper.GetOhters()) {
				if (!(current == this.targetUnit) && !current.IsBossPart) {
					this.MoveInsideWall(current);
				}
			}
		}
		if (this.targetUnit != null && !this.targetUnit.IsBossPart) {
			Vector3 localPosition = this.targetUnit.transform.localPosition;
			localPosition.z = this._targetOriginalPosition.z;
			this.targetUnit.transform.localPosition = localPosition;
			this.MoveInsideWall(this.targetUnit);
		}
	}

	/// <summary>
	/// Does nothing when walls are off, and handles only the left case if both edges overflow. For
	/// example, with the left wall at 0, box centre offset 0.2, width 1 and epsilon 0.01, x becomes
	/// 0 - 0.2 + 0.5 + 0.01 = 0.31, leaving the box edge 0.01 inside.
	/// </summary>
	private void MoveInsideWall(BattleUnitBase u)
	{
		if (!this._battleStage.enabledWall) {
			return;
		}
		BoxCollider2D boxCollider2D = u.boxCollider2D;
		Vector3 center = u.center;
		Vector3 position = u.transform.position;
		if (center.x - boxCollider2D.size.x / 2f < this._battleStage.leftSidePosition.x) {
			position.x = this._battleStage.leftSidePosition.x - boxCollider2D.center.x + boxCollider2D.size.x / 2f + this._setting.wallColisionEpsilon;
			u.transform.position = position;
			return;
		}
		if (this._battleStage.rightSidePosition.x < center.x + boxCollider2D.size.x / 2f) {
			position.x = this._battleStage.rightSidePosition.x - boxCollider2D.center.x - boxCollider2D.size.x / 2f - this._setting.wallColisionEpsilon;
			u.transform.position = position;
		}
	}
}
