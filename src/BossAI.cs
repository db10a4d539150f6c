/*
 * Base for boss AI that turns animator state changes into action callbacks. OnStart wires the
 * boss, its brain and its contexts from the BattleBoss on the same object. OnEnableMode snapshots
 * each layer's current state, and OnUpdate compares every layer against that snapshot each frame.
 * A state change finishes the previous state's action and starts the new one's, while an unchanged
 * state ticks its action.
 */
using UnityEngine;

/// <summary>
/// 巨大ボスのAIの基底。アニメーターの状態遷移に合わせてアクションを呼ぶ
/// </summary>
public abstract class BossAI : UnitAIBase
{
	// 攻撃モーション(レイヤー名, ステート名): BossAnimatorState の攻撃と同じ並び
	protected static string[,] attacksAnimeNames = new string[,] {
		{ "Attack", "left_attack0" }, { "Attack", "left_attack1" }, { "Attack", "left_attack2" },
		{ "Attack", "center_attack0" }, { "Attack", "center_attack1" }, { "Attack", "center_attack2" },
		{ "Attack", "right_attack0" }, { "Attack", "right_attack1" }, { "Attack", "right_attack2" },
		{ "Attack", "all_attack0" }, { "Attack", "all_attack1" }, { "Attack", "all_attack2" },
	};

	protected BattleBoss boss;
	protected BattleBossContext bossContext;
	protected BattleUnitContext unitContext;

	// ボスのアニメーターは Base Layer と Attack レイヤーの2つ
	private AnimatorStateInfo[] _preFrameStates = new AnimatorStateInfo[2];

	protected override void OnStart()
	{
		boss = GetComponent<BattleBoss>();
		brain = boss.brain;
		bossContext = boss.bossContext;
		unitContext = boss.bodyPart.unitContext;
		battleContext = unitContext.battleContext;
	}

	protected override void OnEnableMode()
	{
		// Snapshotting on enable keeps the first update from reporting the state that is already
		// playing as a change.
		for (int layer = 0; layer < _preFrameStates.Length; layer++)
		{
			_preFrameStates[layer] = animator.GetCurrentAnimatorStateInfo(layer);
		}
	}

	protected override void OnUpdate()
	{
		for (int layer = 0; layer < _preFrameStates.Length; layer++)
		{
			// Layers in mid-transition keep their old snapshot, so the change is reported once the
			// transition ends.
			if (animator.IsInTransition(layer)) continue;

			var current = animator.GetCurrentAnimatorStateInfo(layer);
			UnitAction currentAction;
			actions.TryGetValue(current.nameHash, out currentAction);
			if (_preFrameStates[layer].nameHash != current.nameHash)
			{
				UnitAction prevAction;
				// Finish runs before start, and each one receives the state info from the other
				// side of the change.
				if (actions.TryGetValue(_preFrameStates[layer].nameHash, out prevAction)) prevAction.OnFinish(current);
				if (currentAction != null) currentAction.OnStart(_preFrameStates[layer]);
			}
			else if (currentAction != null)
			{
				currentAction.OnFrame();
			}
			_preFrameStates[layer] = current;
		}
	}
}
