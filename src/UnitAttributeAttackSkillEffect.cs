/*
 * Adjusts a unit's attack for a given battle attribute. OnInit adds CalculateAttackEffect to the
 * unit context; that handler maps the attribute to its attack property and runs the value through
 * ApplyReflectValue once for each active effect with that property.
 */
using System.Collections.Generic;

public class UnitAttributeAttackSkillEffect : UnitSkillEffectComponent
{
	private static Dictionary<UnitBattleAttribute, UnitSkillEffectProperty> attributePropertyMap = new Dictionary<UnitBattleAttribute, UnitSkillEffectProperty>()
	{
		{ UnitBattleAttribute.Fire, UnitSkillEffectProperty.FireAttributeAttack },
		{ UnitBattleAttribute.Water, UnitSkillEffectProperty.WaterAttributeAttack },
		{ UnitBattleAttribute.Wind, UnitSkillEffectProperty.WindAttributeAttack },
		{ UnitBattleAttribute.Earth, UnitSkillEffectProperty.EarthAttributeAttack },
		{ UnitBattleAttribute.Light, UnitSkillEffectProperty.LightAttributeAttack },
	};
	
	protected override void OnInit()
	{
		unitContext.CalculateAttackEffect += CalculateAttackEffect;
	}

	private int CalculateAttackEffect(int attack, UnitBattleAttribute attribute)
	{
		// None has no entry in the map, so the attack comes back unchanged instead of being looked
		// up.
		if (attribute == UnitBattleAttribute.None) {
			return attack;
		}
		
		var property = attributePropertyMap[attribute];
		foreach (var effect in effectiveEffects) {
			if (effect.property != property) {
				continue;
			}
			
			attack = ApplyReflectValue(attack, 1, effect);
		}

		return attack;
	}
}
