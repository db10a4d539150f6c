/*
 * Pauses the particle while the battle is in the other world and resumes it on return; Init must
 * set the context before Start subscribes, and OnDestroy removes both handlers.
 */
using UnityEngine;

public class PauseWorldParticle : PauseParticle
{
    private BattleContext _context;

    public void Init(BattleContext battleContext)
    {
        _context = battleContext;
	}

	void Start()
	{
		_context.OnMoveAnotherWorld += Pause;
		_context.OnComeBackAnoterWorld += Resume;
	}

    void OnDestroy()
	{
		_context.OnMoveAnotherWorld -= Pause;
		_context.OnComeBackAnoterWorld -= Resume;
    }

}
