/*
 * Copies a UnitSimpleModel's fields into the display properties inherited from UnitBaseController
 * whenever UnitModel is assigned, so one assignment configures the whole unit icon.
 */
using UnityEngine;

public class CustomUnitBaseController : UnitBaseController {
	
	private UnitSimpleModel _unitModel;
	public UnitSimpleModel UnitModel {
		get{
			return _unitModel;
		}
		// Assigning null stores it in the field and then throws on value.unitMst.
		set{
			_unitModel = value;
			Name = value.unitMst.name;
			RareDegree = value.unitMst.rarity;
			// Star count reuses rarity, so both get the same number.
			StarCount = value.unitMst.rarity;
			Level = value.unitLevel;
            Atk = value.attack;
            Def = value.defense;
            Hp = value.hp;
			Cost = value.unitMst.deckCost;
			if ( value.sellInfo != null ){
				SaleMedal = value.sellInfo.medal;
				SaleGold = value.sellInfo.virtualMoney;
				SalePoint = value.sellInfo.unitGrowthPoint;
			}

			//base
			hasLevel = true;
			evolutionLevel = value.unitMst.evolutionLevel;

			// main
			isLeader = value.isLeader > 0 ? true : false;
            isParty = value.includeParty;
            // isNew, isSold and isLimitBreak are only ever set to true here and never reset, so a
            // true value from an earlier assignment survives a later one.
            if ( value.unitMst.isNew ){
				isNew = true;
			}
			if( value.unitMst.sellInfo != null ){
				// A unit counts as sold when any one of the three sell price components is above
				// zero.
				if( value.unitMst.sellInfo.price.unitGrowthPoint > 0
					|| value.unitMst.sellInfo.price.virtualMoney > 0
					|| value.unitMst.sellInfo.price.medal > 0 ){
					isSold = true;
				}
			}
			// Limit break is flagged only when a follow-up unit exists with a positive master id.
			if( value.unitMst.limitBreakInfo != null
				&& value.unitMst.limitBreakInfo.afterUnitDetail.unitMst.unitMstId > 0 ){
				isLimitBreak = true;
			}
			type = (BattleType)value.unitMst.battleType;
			attr = (UnitAttribute)value.unitMst.attribute;

			showType = ShowPropertyType.Name;
            createDate = value.createDate;
            updateDate = value.updateDate;
        }
        
    }
}
