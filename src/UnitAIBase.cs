/*
 * A MonoBehaviour base that maps animator state hashes, built as "Layer.name", to UnitAction
 * handlers, and forwards Unity's update callbacks to virtual hooks. Init must run first: it
 * disables the component, caches the Animator, then calls OnStart and InitActions, so handlers are
 * registered before any enabling. Enabling clears any pending finish-mode request and calls
 * OnEnableMode. Mode finishing is passed to the brain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットのアクションを管理するクラス。
/// 例: 行動の切り替え
/// </summary>
public abstract class UnitAIBase : MonoBehaviour {
	 protected BattleContext battleContext;
	 protected Animator animator;
	 protected bool existsFinishModeRequest = false;
	 protected BattleUnitBrainBase brain;

	 /// <summary>
	 /// Registering an existing hash again replaces the earlier handler.
	 /// </summary>
	 protected Dictionary<int, UnitAction> actions = new Dictionary<int, UnitAction>();

	 public void Init() {
		  // The animator is cached after disabling, so an OnEnable that fires before Init sees no
		  // animator and skips OnEnableMode.
		  enabled = false;
		  this.animator = GetComponent<Animator>();
		  this.OnStart();
		  this.InitActions();
	 }

	 private void Update() {
		  this.OnUpdate();
		  return;
	 }

	 private void FixedUpdate() {
		  this.OnFixedUpdate();
	 }

	 /// <summary>
	 /// Example: "attack" hashes "Base Layer.attack", which is the same string DamageActions and
	 /// BackActions build by hand.
	 /// </summary>
	 protected int GetAnimatorHash(string animeName) {
		  return GetAnimatorHash("Base Layer", animeName);
	 }

	 protected int GetAnimatorHash(string layerName, string animeName) {
		  return Animator.StringToHash(layerName + "." + animeName);
	 }

	 protected virtual void OnStart() {

	 }

	 protected virtual void InitActions() {

	 }

	 protected virtual void OnUpdate() {
		  
	 }

	 protected virtual void OnFixedUpdate() {

	 }

	 private void OnEnable() {
		  if (animator == null) {
				return;
		  }
		  existsFinishModeRequest = false;
		  this.OnEnableMode();
	 }

	 private void OnDisable() {
		  if (animator == null) {
				return;
		  }
		  this.OnDisableMode();
	 }

	 /// <summary>
	 /// The flag stays set until the next OnEnable clears it.
	 /// </summary>
	 public void RequestFinishMode(BattleUnitMode mode) {
		  existsFinishModeRequest = true;
		  OnRecivedFinishModeRequest(mode);
	 }

	 protected virtual void OnEnableMode() {
	 }

	 protected virtual void OnDisableMode() {
		  
	 }

	 protected virtual void OnRecivedFinishModeRequest(BattleUnitMode mode) {
		 
	 }

	 protected void AllowFinishMode() {
		  brain.OnAllowFinishMode();
	 }
	 
	 /// <summary>
	 /// Reports a return to the Basic mode to the brain.
	 /// </summary>
	 protected virtual void FinishMode() {
		  brain.NoticeFinishMode(BattleUnitMode.Basic);
	 }

	 protected void AddAction(string animeName, UnitAction action) {
		  actions[GetAnimatorHash(animeName)] = action;
	 }

	 protected T AddActionComponent<T>(string animeName) where T : UnitActionComponent {
		  var component = gameObject.AddComponent<T>();
		  actions[GetAnimatorHash(animeName)] = component;
		  return component;
	 }

	 protected void AddAction(string layerName, string animeName, UnitAction action) {
		  actions[GetAnimatorHash(layerName, animeName)] = action;
	 }

	 protected T AddActionComponent<T>(string layerName, string animeName) where T : UnitActionComponent {
		  var component = gameObject.AddComponent<T>();
		  actions[GetAnimatorHash(layerName, animeName)] = component;
		  return component;
	 }

	 /// <summary>
	 /// The handlers stay at their DoNothing defaults.
	 /// </summary>
	 protected void AddAutoDisableFlagAction(string animeName) {
		  var auto = AddActionComponent<AutoDisableFlagUnitAction>(animeName);
	 }

	 protected void AddAutoDisableFlagAction(string animeName, Action<AnimatorStateInfo> OnStart, Action OnFrame, Action<AnimatorStateInfo> OnFinish) {
		  var auto = AddActionComponent<AutoDisableFlagUnitAction>(animeName);
		  auto.OnStartHandler = OnStart;
		  auto.OnFrameHander = OnFrame;
		  auto.OnFinishHandler = OnFinish;
	 }

	 /// <summary>
	 /// サブクラスに共通の処理をコンポーネント化したクラスを追加する
	 /// </summary>
	 /// <remarks>
	 /// 同じクラスの共通の処理を共有する場合はshareにtrueを設定し、
	 /// 呼び出し毎に同じコンポーネントを使用するように変更する
	 /// </remarks>
	 protected T AddActionsComponent<T>(bool shared = false) where T : UnitActionsComponent {
		  // With shared set, an existing component of T on this GameObject is reused. Otherwise,
		  // or when none exists, a new one is added on each call.
		  T component =  null;
		  if (shared) {
				component = GetComponent<T>();
		  }
		  if (component == null) {
				component = gameObject.AddComponent<T>();
		  }
		  // Each handled name is registered under its Base Layer hash, replacing any earlier
		  // handler for that state.
		  foreach (var item in component.GetHandlingActions()) {
				actions[GetAnimatorHash(item.Key)] = item.Value;
		  }
		  return component;
	 }

	 protected T AddSharedActionsComponent<T>() where T : UnitActionsComponent {
		  return AddActionsComponent<T>(shared: true);
	 }

	 public virtual void OnDamage(AttackRangeTrigger trigger) {
	 }

	 public virtual void OnHeal(AttackRangeTrigger trigger) {
	 }

	 public virtual void OnRecoverPower(RecoveryItemRangeTrigger trigger) {

	 }

	 public virtual void OnRecoverHp(RecoveryItemRangeTrigger trigger) {

	 }

	 public virtual void OnFeverTime(RecoveryItemRangeTrigger trigger) {

	 }

	 public virtual void OnRemoveUnit(BattleUnitBase removedUnit) {
	 }
}
