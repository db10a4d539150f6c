/*
 * Init stores the shared BattleContext and only then calls OnInit, so overrides can already use
 * the context.
 */
using UnityEngine;

/// <summary>
/// バトル全体の情報を持つコンポーネントの基底
/// </summary>
public abstract class BattleBehaviour : MonoBehaviour
{
	protected BattleContext context;

	public void Init(BattleContext context)
	{
		this.context = context;
		OnInit();
	}

	protected virtual void OnInit()
	{}
}
