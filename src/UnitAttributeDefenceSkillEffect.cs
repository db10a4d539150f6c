/*
 * Adjusts a unit's defence for a given battle attribute. OnInit adds CalculateDefenceEffect to the
 * unit context; that handler maps the attribute to its defence property and runs the value through
 * ApplyReflectValue once for each matching active effect.
 */
using System.Collections.Generic;

public class UnitAttributeDefenceSkillEffect : UnitSkillEffectComponent
{
	private static Dictionary<UnitBattleAttribute, UnitSkillEffectProperty> attributePropertyMap = new Dictionary<UnitBattleAttribute, UnitSkillEffectProperty>()
	{
		{ UnitBattleAttribute.Fire, UnitSkillEffectProperty.FireAttributeDefence },
		{ UnitBattleAttribute.Water, UnitSkillEffectProperty.WaterAttributeDefence },
		{ UnitBattleAttribute.Wind, UnitSkillEffectProperty.WindAttributeDefence },
		{ UnitBattleAttribute.Earth, UnitSkillEffectProperty.EarthAttributeDefence },
		{ UnitBattleAttribute.Light, UnitSkillEffectProperty.LightAttributeDefence },
	};
	
	protected override void OnInit()
	{
		unitContext.CalculateDefenceEffect += CalculateDefenceEffect;
	}

	private int CalculateDefenceEffect(int defence, UnitBattleAttribute attribute)
	{
		if (attribute == UnitBattleAttribute.None) {
			return defence;
		}
		
		var property = attributePropertyMap[attribute];
		// Effects chain: each matching effect takes the previous result, and effects for other
		// attributes are skipped, such as Water ones when the attribute is Fire.
		foreach (var effect in effectiveEffects) {
			if (effect.property != property) {
				continue;
			}
			
			defence = ApplyReflectValue(defence, 1, effect);
		}

		return defence;
	}
}
