/*
 * Debug status that turns off the unit's attack trigger colliders while it lives. When it finishes
 * it turns them back on and clears its debug slot.
 */
using UnityEngine;

public class GiveHitInvalidStatus : DebugStatusComponent
{
    public override DebugStatus status
    {
        get { return DebugStatus.GiveHitInvalid; }
    }

    protected override void OnStart()
    {
        SwitchCollider(false);
    }

    protected override void OnFinish()
    {
        SwitchCollider(true);
        unit.unitContext.parameter.DebugStatus.GiveHitInvalid = null;
    }

    private void SwitchCollider(bool enabled)
    {
        var colliders = unit.gameObject.transform.FindChild("Colliders");
        // Only direct children of the Colliders child that carry an AttackRangeTrigger are
        // switched.
        foreach (Transform childTransform in colliders)
        {
            GameObject child = childTransform.gameObject;
            if (child.GetComponent<AttackRangeTrigger>() != null)
            {
                child.collider2D.enabled = enabled;
            }
        }
    }
}
