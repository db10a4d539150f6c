/*
 * Each frame converts the counter's virtual distance into _distance and spawns at most one enemy,
 * taken in list order, setting players to Idle on each spawn. When the last non-player unit is
 * removed, players return to SpMode. Init must run before the first Update.
 */
using UnityEngine;

/// <summary>
/// SPモード: 進んだ距離に応じて敵を出し、敵がいる間は味方を戦闘させる
/// </summary>
public class SpModeBattleManager : MonoBehaviour
{
	public bool allowEnemyAppear;

	private BattleContext _context;
	private BattleObjectLoader _loader;
	private SpModeDistanceCounter _counter;
	private BattleUnitData_SpEnemy[] _enemies;
	private int _next;
	private float _loopOffset;
	private float _distance;

	/// <summary>
	/// 味方の先頭のワールド座標 x
	/// </summary>
	public float distance { get { return _distance; } }

	public void Init(BattleContext context, BattleObjectLoader loader, SpModeDistanceCounter counter, BattleUnitData_SpEnemy[] enemies)
	{
		_context = context;
		_loader = loader;
		_counter = counter;
		_enemies = enemies;
		allowEnemyAppear = true;
		_context.OnRemoveUnit += OnRemoveUnit;
	}

	private void Update()
	{
		var setting = _context.setting.spMode;
		float virtualDistance = _counter.GetVirtualDistance();
		_distance = virtualDistance * setting.SpModeDisConversion;
		if (!allowEnemyAppear || _enemies.Length == 0) return;

		var enemy = _enemies[_next];
		// The threshold is appearDistance plus _loopOffset, which stays zero on the first pass
		// through the list.
		if (virtualDistance < enemy.appearDistance + _loopOffset) return;
		// 強制出現でない敵は前の敵を倒すまで待つ
		if (!enemy.forceAppear && _context.enemies.Count > 0) return;

		_loader.LoadSpModeEnemy(enemy, new Vector3(_distance + setting.SpModeSpawnDis, 0f, 0f));
		SwitchPlayers(BattleUnitMode.Idle);

		if (++_next < _enemies.Length) return;
		// 一巡したら少し進んだところから最初の敵を出し直す
		_next = 0;
		// This sets the first enemy's new threshold to virtualDistance plus the wait; for example,
		// at 500 with wait 50 and appearDistance 100, the offset of 450 brings it back at 550.
		_loopOffset = virtualDistance + setting.SpModeEnemyWaitDistanceWhenLoop - _enemies[0].appearDistance;
	}

	private void OnRemoveUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Player || _context.enemies.Count > 0 || !allowEnemyAppear) return;
		SwitchPlayers(BattleUnitMode.SpMode);
	}

	private void SwitchPlayers(BattleUnitMode mode)
	{
		foreach (var player in _context.players)
		{
			player.brain.SwitchMode(mode);
		}
	}
}
