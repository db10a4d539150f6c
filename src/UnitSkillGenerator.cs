/*
 * Turns unit skill commands into effect components and applies them in step with the
 * BattleContext's wave events. AddSkills sorts skills into passive ones and conditional ones, and
 * each conditional skill gets a SkillActiveComponent; each wave start prepares both kinds again.
 * Effects go either to one battle-wide BattleSkillEffectComponent or, after target selection and
 * limit filtering, to per-unit components chosen by property. Every component an effect is enabled
 * on is recorded in a per-skill SkillData, so DisableSkill can undo it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットのスキル効果生成クラス
/// </summary>
public class UnitSkillGenerator : MonoBehaviour
{
	private BattleContext _context;
	/// <summary>
	/// Skills without conditions; PreparePassiveSkill reapplies them at wave start.
	/// </summary>
	private List<UnitSkillCommand> _passiveSkills = new List<UnitSkillCommand>();
	/// <summary>
	/// One SkillActiveComponent per conditional skill, all on this GameObject; each is prepared at
	/// every wave start.
	/// </summary>
	private List<SkillActiveComponent> _activeSkills = new List<SkillActiveComponent>();
	/// <summary>
	/// For each skill, the owner and, for each effect, the components it is currently enabled on.
	/// </summary>
	private Dictionary<UnitSkillCommand, SkillData> _effectiveSkills = new Dictionary<UnitSkillCommand, SkillData>();

	/// <summary>
	/// False means the passive effects for that group still need applying at the next wave start.
	/// Battle starts false, and within this class only PrepareSkills writes it; OnContinue and
	/// OnInitWave reset the player and enemy flags.
	/// </summary>
	public bool isEffectiveSkillTargetBattle;
	public bool isEffectiveSkillTargetPlayers;
	public bool isEffectiveSkillTargetEnemies;
	
	/// <summary>
	/// The flags and PrepareSkills respond only through these subscriptions, so Init has to run
	/// before the waves start.
	/// </summary>
	public void Init(BattleContext context)
	{
		_context = context;
		_context.OnStartWave += PrepareSkills;
		_context.OnContinue += OnCreatePlayers;
		_context.OnInitWave += OnCreateEnemies;
	}

	/// <summary>
	/// A skill whose effect list is empty gets no SkillData, so DisableSkill, which indexes that
	/// dictionary directly, must not be given it. Adding the same skill twice replaces its
	/// SkillData.
	/// </summary>
	public void AddSkills(UnitSkillCommand[] skills, BattleUnitBase owner = null)
	{
		foreach (var skill in skills) {
			if (ArrayUtility.IsNullOrEmpty(skill.effectList)) {
				continue;
			}

			if (ArrayUtility.IsNullOrEmpty(skill.conditionList)) {
				_passiveSkills.Add(skill);
			}
			else {
				var asc = gameObject.AddComponent<SkillActiveComponent>();
				asc.Init(_context, skill);
				_activeSkills.Add(asc);
			}

			var sd = new SkillData();
			sd.owner = owner;
			foreach (var effect in skill.effectList) {
				// Every effect starts with an empty set, so the later UnionWith calls can index it
				// directly.
				sd.effectiveEffects[effect] = new HashSet<SkillEffectComponent>();
			}
			_effectiveSkills[skill] = sd;
		}
	}

	private void PrepareSkills()
	{
		foreach (var skill in _passiveSkills) {
			PreparePassiveSkill(skill);
		}

		foreach (var asc in _activeSkills) {
			asc.Prepare();
		}
		
		// The flags are set only after every passive has been through PreparePassiveSkill, so each
		// group is covered once per reset.
		isEffectiveSkillTargetBattle = true;
		isEffectiveSkillTargetPlayers = true;
		isEffectiveSkillTargetEnemies = true;

		// 対人戦は途中から登場する敵にもスキルを適応する
		if (_context.battleType != BattleType.Competition) {
			return;
		}

		// Removing the handler first keeps a single subscription, even though this runs every
		// wave.
		_context.OnAddUnit -= OnSpawnCompetitionUnit;
		_context.OnAddUnit += OnSpawnCompetitionUnit;
	}

	private void PreparePassiveSkill(UnitSkillCommand skill)
	{
		if (!isEffectiveSkillTargetBattle) {
			EnableSkillTargetBattle(skill);
		}

		if (!isEffectiveSkillTargetPlayers) {
			EnableSkillTargetPlayers(skill);
		}
			
		if (!isEffectiveSkillTargetEnemies) {
			EnableSkillTargetEnemies(skill);
		}
	}

	public void EnableSkillTargetBattle(UnitSkillCommand skill)
	{
		foreach (var effect in skill.effectList) {
			// Only OwnUnitParameter effects are handled here. A Battle or LeaderWithBattle target
			// goes to this battle path, and any other target goes to the player and enemy paths.
			if (effect.type != UnitSkillType.OwnUnitParameter) {
				continue;
			}
			if (!IsTargetTypeBattle(effect.targetType)) {
				continue;
			}

			var components = EnableBattleSkillEffect(effect);
			if (components == null) {
				continue;
			}

			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	public void EnableSkillTargetPlayers(UnitSkillCommand skill)
	{
		foreach (var effect in skill.effectList) {
			if (effect.type != UnitSkillType.OwnUnitParameter) {
				continue;
			}
			if (IsTargetTypeBattle(effect.targetType)) {
				continue;
			}

			// Each effect runs through both the player and enemy paths, and its target type
			// decides which one returns units: GetEnemiesTargetUnits answers only Enemies, and
			// GetPlayerTargetUnits returns an empty set for Enemies.
			var targets = GetPlayerTargetUnits(skill, effect.targetType);
			targets.RemoveWhere(u => IsInvalidTarget(effect, u));
			var components = EnableUnitSkillEffect(targets, effect);
			if (components == null) {
				continue;
			}

			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	public void EnableSkillTargetEnemies(UnitSkillCommand skill)
	{
		foreach (var effect in skill.effectList) {
			if (effect.type != UnitSkillType.OwnUnitParameter) {
				continue;
			}
			if (IsTargetTypeBattle(effect.targetType)) {
				continue;
			}

			var targets = GetEnemiesTargetUnits(effect.targetType);
			targets.RemoveWhere(u => IsInvalidTarget(effect, u));
			var components = EnableUnitSkillEffect(targets, effect);
			if (components == null) {
				continue;
			}

			_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
		}
	}

	/// <summary>
	/// Enables the skill for all three groups, whatever the flags say.
	/// </summary>
	public void EnableSkill(UnitSkillCommand skill)
	{
		EnableSkillTargetBattle(skill);
		EnableSkillTargetPlayers(skill);
		EnableSkillTargetEnemies(skill);
	}

	/// <summary>
	/// Skips recorded components that Unity now reports as null, such as destroyed ones, then
	/// clears the skill's record.
	/// </summary>
	public void DisableSkill(UnitSkillCommand skill)
	{
		var sd = _effectiveSkills[skill];
		foreach (var kv in sd.effectiveEffects) {
			foreach (var component in kv.Value) {
				if (component == null) {
					continue;
				}
				
				component.DisableSkillEffect(kv.Key);
			}
		}

		sd.effectiveEffects.Clear();
	}

	/// <summary>
	/// Picks one component type per property family and reuses the unit's existing component of
	/// that type. For example, FireAttributeAttack and WaterAttributeAttack share one
	/// UnitAttributeAttackSkillEffect. An unmapped property returns null and nothing is recorded;
	/// an empty target set returns an empty list.
	/// </summary>
	private List<SkillEffectComponent> EnableUnitSkillEffect(HashSet<BattleUnitBase> targets, UnitSkillEffect effect)
	{
		System.Type compType;
		switch (effect.property) {
		case UnitSkillEffectProperty.Attack:
		case UnitSkillEffectProperty.Defence:
			compType = typeof(UnitParameterSkillEffect);
			break;
		
		case UnitSkillEffectProperty.FireAttributeAttack:
		case UnitSkillEffectProperty.WaterAttributeAttack:
		case UnitSkillEffectProperty.WindAttributeAttack:
		case UnitSkillEffectProperty.EarthAttributeAttack:
		case UnitSkillEffectProperty.LightAttributeAttack:
			compType = typeof(UnitAttributeAttackSkillEffect);
			break;
		
		case UnitSkillEffectProperty.FireAttributeDefence:
		case UnitSkillEffectProperty.WaterAttributeDefence:
		case UnitSkillEffectProperty.WindAttributeDefence:
		case UnitSkillEffectProperty.EarthAttributeDefence:
		case UnitSkillEffectProperty.LightAttributeDefence:
			compType = typeof(UnitAttributeDefenceSkillEffect);
			break;
		
		case UnitSkillEffectProperty.DealDamage:
			compType = typeof(UnitDealDamageSkillEffect);
			break;
	
		case UnitSkillEffectProperty.DealedDamage:
			compType = typeof(UnitDealedDamageSkillEffect);
			break;
		
		case UnitSkillEffectProperty.PoisonBadStatusResistanceFactor:
		case UnitSkillEffectProperty.BlindBadStatusResistanceFactor:
		case UnitSkillEffectProperty.SwoonBadStatusResistanceFactor:
		case UnitSkillEffectProperty.SealBadStatusResistanceFactor:
		case UnitSkillEffectProperty.ChangeBadStatusResistanceFactor:
		case UnitSkillEffectProperty.BarrierDisableBadStatusResistanceFactor:
			compType = typeof(UnitBadStatusResistanceFactorSkillEffect);
			break;

		
		case UnitSkillEffectProperty.PoisonBadStatusProbability:
		case UnitSkillEffectProperty.BlindBadStatusProbability:
		case UnitSkillEffectProperty.SwoonBadStatusProbability:
		case UnitSkillEffectProperty.SealBadStatusProbability:
		case UnitSkillEffectProperty.ChangeBadStatusProbability:
		case UnitSkillEffectProperty.BarrierDisableBadStatusProbability:
			compType = typeof(UnitBadStatusProbabilitySkillEffect);
			break;
			
		case UnitSkillEffectProperty.PoisonBadStatusEffectiveTime:
		case UnitSkillEffectProperty.BlindBadStatusEffectiveTime:
		case UnitSkillEffectProperty.SwoonBadStatusEffectiveTime:
		case UnitSkillEffectProperty.SealBadStatusEffectiveTime:
		case UnitSkillEffectProperty.ChangeBadStatusEffectiveTime:
		case UnitSkillEffectProperty.BarrierDisableBadStatusEffectiveTime:
			compType = typeof(UnitBadStatusEffectiveTimeSkillEffect);
			break;
		
		case UnitSkillEffectProperty.NormalAttributeAttack:
		case UnitSkillEffectProperty.MagicAttributeAttack:
			compType = typeof(UnitAttackTypeAttackSkillEffect);
			break;

		case UnitSkillEffectProperty.NormalCriticalProbability:
		case UnitSkillEffectProperty.MagicCriticalProbability:
			compType = typeof(UnitAttackTypeCriticalProbabilitySkillEffect);
			break;
		
		case UnitSkillEffectProperty.SkillRecoveryTime:
			compType = typeof(UnitSkillRecoveryTimeSkillEffect);
			break;

		default:
			return null;
		}

		var components = new List<SkillEffectComponent>();
		foreach (var target in targets) {
			var component = target.GetComponent(compType) as UnitSkillEffectComponent;
			if (component == null) {
				component = target.gameObject.AddComponent(compType) as UnitSkillEffectComponent;
			}

			// The effect is enabled at once, before the new component's Start has run.
			component.EnableSkillEffect(effect);
			components.Add(component);
		}
		return components;
	}

	public bool IsTargetTypeBattle(UnitSkillTargetType targetType)
	{
		return targetType == UnitSkillTargetType.Battle || targetType == UnitSkillTargetType.LeaderWithBattle;
	}

	/// <summary>
	/// Builds a new set on each call, so callers may filter it in place. Friends keeps Player-type
	/// units, Own gives the owner or nobody, All copies every player, and Leader takes the first
	/// Player-type leader found.
	/// </summary>
	public HashSet<BattleUnitBase> GetPlayerTargetUnits(UnitSkillCommand skill, UnitSkillTargetType targetType)
	{
		HashSet<BattleUnitBase> targets;
		switch (targetType) {
		case UnitSkillTargetType.Friends:
			targets = new HashSet<BattleUnitBase>();
			foreach (var unit in _context.players) {
				if (unit.unitContext.initialParameter.friendType != FriendType.Player) {
					continue;
				}

				targets.Add(unit);
			}
			break;
		
		case UnitSkillTargetType.Own:
			targets = new HashSet<BattleUnitBase>();
			if (_effectiveSkills[skill].owner != null) {
				targets.Add(_effectiveSkills[skill].owner);
			}
			break;
		
		case UnitSkillTargetType.All:
			targets = new HashSet<BattleUnitBase>(_context.players);
			break;
		
		case UnitSkillTargetType.Leader:
			targets = new HashSet<BattleUnitBase>();
			foreach (var unit in _context.players) {
				if (unit.unitContext.initialParameter.friendType == FriendType.Player &&
					unit.unitContext.initialParameter.isLeader) {
					targets.Add(unit);
					break;
				}
			}
			break;
		
		default:
			targets = new HashSet<BattleUnitBase>();
			break;
		}

		return targets;
	}

	/// <summary>
	/// Only Enemies selects units, by copying the current enemies; any other target type gives an
	/// empty set.
	/// </summary>
	public HashSet<BattleUnitBase> GetEnemiesTargetUnits(UnitSkillTargetType targetType)
	{
		HashSet<BattleUnitBase> targets;
		switch (targetType) {
		case UnitSkillTargetType.Enemies:
			targets = new HashSet<BattleUnitBase>(_context.enemies);
			break;
		
		default:
			targets = new HashSet<BattleUnitBase>();
			break;
		}
		
		return targets;
	}

	/// <summary>
	/// A null limit list puts no restriction on that trait, and a non-null list must contain the
	/// unit's initial value. For example, attributeLimits holding only Fire excludes a Water unit.
	/// </summary>
	private bool IsInvalidTarget(UnitSkillEffect effect, BattleUnitBase unit)
	{
		var initPara = unit.unitContext.initialParameter;
		if (effect.attributeLimits != null && !effect.attributeLimits.Contains(initPara.attribute)) {
			return true;
		}
		if (effect.battleTypeLimits != null && !effect.battleTypeLimits.Contains(initPara.unitBattleType)) {
			return true;
		}
		if (effect.moveTypeLimits != null && !effect.moveTypeLimits.Contains(initPara.moveType)) {
			return true;
		}
		if (effect.jobLimits != null && !effect.jobLimits.Contains(initPara.jobType)) {
			return true;
		}
		if (effect.fieldLimits != null && !effect.fieldLimits.Contains(initPara.fieldType)) {
			return true;
		}
		if (effect.rarityLimits != null && !effect.rarityLimits.Contains(initPara.rarity)) {
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Battle-wide effects share one BattleSkillEffectComponent on this GameObject, which is
	/// created on first use together with the battle context.
	/// </summary>
	private List<SkillEffectComponent> EnableBattleSkillEffect(UnitSkillEffect effect)
	{
		var bsec = GetComponent<BattleSkillEffectComponent>();
		if (bsec == null) {
			bsec = gameObject.AddComponent<BattleSkillEffectComponent>();
			bsec.battleContext = _context;
		}
		bsec.EnableSkillEffect(effect);

		var components = new List<SkillEffectComponent>();
		components.Add(bsec);
		return components;
	}

	/// <summary>
	/// Runs on OnContinue, so the next wave start applies the player-targeted passives again.
	/// </summary>
	private void OnCreatePlayers()
	{
		isEffectiveSkillTargetPlayers = false;
	}

	/// <summary>
	/// Runs on OnInitWave, so the next wave start gives enemy-targeted passives to that wave's
	/// enemies.
	/// </summary>
	private void OnCreateEnemies()
	{
		isEffectiveSkillTargetEnemies = false;
	}

	/// <summary>
	/// In Competition battles, gives a unit added mid-battle the passive effects aimed at Enemies,
	/// after the same limit checks; units whose parameter type is Competition are skipped.
	/// </summary>
	private void OnSpawnCompetitionUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Competition) {
			return;
		}
		
		foreach (var skill in _passiveSkills) {
			foreach (var effect in skill.effectList) {
				if (effect.type != UnitSkillType.OwnUnitParameter) {
					continue;
				}
				if (effect.targetType != UnitSkillTargetType.Enemies) {
					continue;
				}
				if (IsInvalidTarget(effect, unit)) {
					continue;
				}

				var targets = new HashSet<BattleUnitBase>();
				targets.Add(unit);
				var components = EnableUnitSkillEffect(targets, effect);
				if (components == null) {
					continue;
				}

				_effectiveSkills[skill].effectiveEffects[effect].UnionWith(components);
			}
		}
	}
	
	/// <summary>
	/// Holds per-skill records. Because the records are sets, a component enabled more than once
	/// for the same effect is stored only once.
	/// </summary>
	private class SkillData
	{
		public BattleUnitBase owner;
		public Dictionary<UnitSkillEffect, HashSet<SkillEffectComponent>> effectiveEffects = new Dictionary<UnitSkillEffect, HashSet<SkillEffectComponent>>();
	}
}
