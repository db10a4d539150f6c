/*
 * A drop item that flies to one battle unit. Its trigger stays inactive until moving begins and
 * then reports a hit, which destroys the item. The item is also destroyed when the target is
 * missing or dead.
 */
using UnityEngine;

public class RecoveryItem : DropItem
{
    public RecoveryItemRangeTrigger trigger;

    private BattleUnit _target;
    private BoxCollider2D _targetBodyRect;

    public BattleUnit target
    {
        set { _target = value; }
    }
    
    protected override void OnInit()
    {
        base.OnInit();
        
        trigger.gameObject.SetActive(false);
    }

    protected override void OnStart()
    {
        // With no target assigned before start, the item removes itself at once.
        if (_target == null)
        {
            Destroy();
            return;
        }

        _targetBodyRect = _target.boxCollider2D;
    }

    protected override bool ShouldDestroy()
    {
        // 範囲に入る前に死亡した場合
        if (_target == null)
        {
            return true;
        }

        // 襲われて死亡
        return _target.unitContext.parameter.isDead;
    }
    
    protected override void OnStartMoving()
    {
        // The trigger receives the target before it is activated.
        trigger.target = _target;
        trigger.OnHit += OnHit;
        trigger.gameObject.SetActive(true);
    }

    private void OnHit()
    {
        Destroy();
    }

    protected override Vector3 GetTargetPosition()
    {
        // Aims at the height of the target's collider centre: a target at y 2 with collider centre
        // y 0.5 gives y 2.5.
        Vector3 pos = _target.transform.position;
        pos.y += _targetBodyRect.center.y;
        return pos;
    }

    protected override void OnMoveAnotherWorld()
    {
        // The target's RecoverPower runs with the trigger before the base class handles the world
        // move.
        _target.RecoverPower(trigger);
        base.OnMoveAnotherWorld();
    }
}
