/*
 * Records enemy kills into the battle's end data by listening for unit deaths; Init must run with
 * the context before any death is counted.
 */
using UnityEngine;

/*
 * バトル内容格納クラス
 */
public class BattleResultRegister : MonoBehaviour
{
    BattleContext _battleContext;

    public void Init(BattleContext context)
    {
        _battleContext = context;
        _battleContext.OnDieUnit += OnDieUnit;
    }

    void OnDieUnit(BattleUnitBase unit)
    {
        // die[0:player, 1:enemy]
        if (unit.unitContext.parameter.type == UnitType.PLAYER) {
            return;
        }
        // Player deaths are ignored. Each enemy death adds one to its masterId's count, starting
        // from 0; competition also increments crushEnemyCnt, and an optional enemy adds an
        // OptionalEmenyStatus with its id and exp to defeatOptionalEnemys.
        if (_battleContext.battleType == BattleType.COMPETITION) {
            _battleContext.endData.crushEnemyCnt++;
        }
        if (_battleContext.endData.battleEnemySubjugation.ContainsKey(unit.unitContext.initialParameter.masterId) == false) {
            _battleContext.endData.battleEnemySubjugation[unit.unitContext.initialParameter.masterId] = 0;
        }
        _battleContext.endData.battleEnemySubjugation[unit.unitContext.initialParameter.masterId] ++;
        if (unit.unitContext.initialParameter.isOption == false) {
            return;
        }
        OptionalEmenyStatus sta = ScriptableObject.CreateInstance<OptionalEmenyStatus>();
        sta.enemyMstId = unit.unitContext.initialParameter.masterId;
        sta.exp = unit.unitContext.initialParameter.exp;
        _battleContext.endData.defeatOptionalEnemys.Add(sta);
    }
}
