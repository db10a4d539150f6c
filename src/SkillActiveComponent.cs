/*
 * Switches one skill on or off through the sibling UnitSkillGenerator based on battle conditions.
 * Init stores the context and skill, and Start fetches the generator, so both must run before
 * Prepare. Prepare registers each SkillTarget condition with a battle target type, attaching a
 * strategy component for its property. Strategy callbacks then update _conditionStates, and the
 * skill is enabled only while all tracked states are true.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillActiveComponent
	: MonoBehaviour
{
	private UnitSkillCommand _skill;
	
	private BattleContext _context;
	
	private UnitSkillGenerator _generator;
	
	// <skillCondition, conditionState>
	private Dictionary<UnitSkillCondition, bool> _conditionStates = new Dictionary<UnitSkillCondition, bool>();
	
	private void Start()
	{
		_generator = GetComponent<UnitSkillGenerator>();
	}
	
	public void Init(BattleContext context, UnitSkillCommand skill)
	{
		_context = context;
		_skill = skill;
	}
	
	public void Prepare()
	{
		if( ! _generator.isEffectiveSkillTargetBattle ) {
			PrepareSkillTargetBattle();
		}
	}
	
	private void PrepareSkillTargetBattle()
	{
		foreach( var condition in _skill.conditionList ) {
			// 選択ターゲット対象のみ
			if( condition.type != UnitSkillType.SkillTarget ) {
				continue;
			}
			if( ! _generator.IsTargetTypeBattle(condition.targetType) ) {
				continue;
			}
			
			// 対応するパフォーマンスを適用するためのコンポーネントを取得、登録
			GenerateBattleSkillCondition( condition );
			// Dictionary.Add throws on a repeated key, so Prepare must not register the same
			// condition twice.
			_conditionStates.Add( condition, false );
		}
	}
	
	private void GenerateBattleSkillCondition( UnitSkillCondition condition )
	{
		// スキル条件の評価項目に対応したコンポーネントタイプ
		System.Type type;
		// Only the Combo property maps to a strategy; other properties attach none.
		switch( condition.property ) {
		case UnitSkillEvaluateProperty.Combo:
			type = typeof(ComboSkillActiveStrategy);
			break;
		default:
			return;
		}
		
		// 対応するコンポーネントを取得、登録
		BattleSkillActiveStrategy skillActiveStrategy
			= GetComponent(type) as BattleSkillActiveStrategy;
		// Strategies are shared per type on this GameObject. battleContext is assigned only when
		// the component is first added.
		if( skillActiveStrategy == null ) {
			skillActiveStrategy = (gameObject.AddComponent(type)) as BattleSkillActiveStrategy;
			skillActiveStrategy.battleContext = _context;
		}
		skillActiveStrategy.EnableSkillCondition(condition, OnChangeConditionState);
	}
	
	private void OnChangeConditionState(UnitSkillCondition condition, bool isActive)
	{
		_conditionStates[condition] = isActive;
		
		// A logical AND of all states; for example, {true, false} disables the skill, and an empty
		// set would enable it.
		bool isContinuable = true;
		foreach( var value in _conditionStates.Values ) {
			isContinuable = isContinuable && value;
		}
		
		if( isContinuable ) {
			_generator.EnableSkill( _skill );
		} else {
			_generator.DisableSkill( _skill );
		}
	}
}
