/*
 * Base for mode switchers: Start caches the unit and brain components, then calls the subclass's
 * OnStart hook.
 */
using UnityEngine;


public class UnitModeSwitcher : MonoBehaviour {
    protected BattleUnit unit;
    protected BattleUnitBrain brain;

    private void Start() {
        unit = GetComponent<BattleUnit>();
        brain = GetComponent<BattleUnitBrain>();
        OnStart();
    }

    protected virtual void OnStart() {
    }
}
