/*
 * Field that sets the ground collider's material to ice while active and sets the stage's normal
 * ground material when it finishes.
 */
using UnityEngine;

public class IceField : BattleFieldComponent
{
    private BoxCollider2D _groundCollider;

    public override FieldType fieldType
    {
        get { return FieldType.Ice; }
    }

    protected override GameObject effect
    {
        get { return setting.iceEffect; }
    }

    protected override void OnInit()
    {
        _groundCollider = this.battleContext.stage.ground.GetComponent<BoxCollider2D>();
        _groundCollider.sharedMaterial = this.setting.icePhysicMaterial;
        // Turning the collider off and on makes the physics engine rebuild it, so the new material
        // takes effect.
        _groundCollider.enabled = false;
        _groundCollider.enabled = true;
    }

    protected override void OnFinish()
    {
        _groundCollider.sharedMaterial = this.battleContext.setting.stage.normalGroundPhysicMaterial;
        _groundCollider.enabled = false;
        _groundCollider.enabled = true;
    }
}
