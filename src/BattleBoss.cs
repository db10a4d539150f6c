/*
 * Moves a giant boss made of three parts as one. Init builds the part array and gives each part
 * its parameter by part type. It registers every part as alive in a new boss context, links a
 * child BossCollider if one exists, and adds the brain last. Start plays the appear animation for
 * one animator state length and then notifies the battle. Update waits until no part is alive,
 * waits out the die delays, notifies each part's destruction and deactivates the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 巨大ボス: 3つの部位をまとめて動かす
/// </summary>
public class BattleBoss : MonoBehaviour
{
	public BattleBossPart leftPart;
	public BattleBossPart bodyPart;
	public BattleBossPart rightPart;
	public BossDieAnimationType dieAnimationType;
	public float dieAnimationEraseTime = 1f;
	public float dieAnimationWaitTime;
	public SpriteRenderer[] spriteList;

	private BattleContext _context;
	private BattleBossPart[] _parts;
	private BattleBossBrain _brain;
	private BattleBossContext _bossContext;
	private BattleUnitHelper _helper;
	private bool _isDead;

	public BattleBossPart[] parts { get { return _parts; } }
	public BattleUnitBrainBase brain { get { return _brain; } }
	public BattleBossContext bossContext { get { return _bossContext; } }
	public BattleUnitHelper helper { get { return _helper; } }

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="parameters">部位ごとの初期パラメータ(PartType 順)</param>
	public void Init(BattleUnitParameter[] parameters, BattleContext context, BattleUnitMode mode)
	{
		_context = context;
		_parts = new BattleBossPart[] { leftPart, bodyPart, rightPart };
		_bossContext = new BattleBossContext();
		_helper = gameObject.AddComponent<BattleUnitHelper>();
		foreach (var part in _parts)
		{
			// parameters is indexed by the part's PartType value, not by its place in _parts, so
			// it needs an entry for each of the three types.
			part.Init(this, parameters[(int)part.partType], context);
			_bossContext.aliveParts.Add(part);
		}

		var bossCollider = GetComponentInChildren<BossCollider>();
		if (bossCollider != null)
		{
			bossCollider.boss = this;
		}

		// The brain is added only after _parts is filled, because its init copies the boss's
		// parts.
		_brain = gameObject.AddComponent<BattleBossBrain>();
		_brain.Init(context, mode);
	}

	private IEnumerator Start()
	{
		// 登場演出が終わったらバトル開始
		_context.isBossAppearAnimationPlaying = true;
		_helper.SetAnimatorState(BossAnimatorState.Appear);
		yield return null;
		// Waits one frame first, so the state change requested above has had a frame to apply
		// before the current state's length is read.
		yield return new WaitForSeconds(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
		_helper.SetAnimatorState(BossAnimatorState.Idle);
		_context.isBossAppearAnimationPlaying = false;
		_context.NoticeFinishBossAppear();
	}

	private void Update()
	{
		// _isDead makes the disappearance start only once, on the first frame with no parts left.
		if (_isDead || _bossContext.aliveParts.Count > 0) return;
		// 全部位が倒れたら、死亡演出の後に部位ごと消す(部位の除去でウェーブ終了)
		_isDead = true;
		StartCoroutine(Disappear());
	}

	private IEnumerator Disappear()
	{
		// For example, a wait time of 0.5 and an erase time of 1 keep the boss for 1.5 seconds
		// before its parts are removed.
		yield return new WaitForSeconds(dieAnimationWaitTime + dieAnimationEraseTime);
		foreach (var part in _parts)
		{
			part.unitContext.NoticeDestroy();
		}
		gameObject.SetActive(false);
	}
}
