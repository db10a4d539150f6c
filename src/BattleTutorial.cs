/*
 * Base for tutorial battles. Init stores the context before calling the OnInit hook, so subclasses
 * can use context inside OnInit.
 */
using UnityEngine;

public class BattleTutorial : MonoBehaviour
{
	private BattleContext _context;
	
	public BattleContext context
	{
		get
		{
			return _context;
		}
	}

	public void Init(BattleContext context)
	{
		_context = context;
		OnInit();
	}

	public virtual void OnInit()
	{
	}
}
