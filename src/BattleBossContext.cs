/*
 * Tracks which giant boss parts are still alive and which part last started dying. NoticeStartDie
 * sets a deadline of now plus that part's wait and erase times, e.g. 0.5 + 1 = 1.5 seconds, keeps
 * IsDying true until then, and raises OnStartDie.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 巨大ボス全体の状態(部位の生死)
/// </summary>
public class BattleBossContext
{
	public HashSet<BattleBossPart> aliveParts = new HashSet<BattleBossPart>();
	public BattleBossPart lastDiePart;

	public event Action<BattleBossPart> OnStartDie;

	private float _dyingFinishTime;

	/// <summary>
	/// 部位の死亡演出中か
	/// </summary>
	public bool IsDying { get { return Time.time < _dyingFinishTime; } }

	public void NoticeStartDie(BattleBossPart part)
	{
		lastDiePart = part;
		_dyingFinishTime = Time.time + part.dieAnimationWaitTime + part.dieAnimationEraseTime;
		if (OnStartDie != null) OnStartDie(part);
	}
}
