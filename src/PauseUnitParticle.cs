/*
 * Pauses the particle while its unit is hidden and resumes it when the unit is shown; Init must
 * set the unit context before Start subscribes.
 */
using UnityEngine;

public class PauseUnitParticle : PauseParticle
{
    private BattleUnitContext _context;

    public void Init(BattleUnitBase unit)
    {
        _context = unit.unitContext;
	}

	void Start()
	{
        _context.OnHide += Pause;
        _context.OnShow += Resume;
	}

    void OnDestroy()
	{
        _context.OnHide -= Pause;
        _context.OnShow -= Resume;
    }
}
