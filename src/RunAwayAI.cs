/*
 * Makes a unit flee and vanish. The idle action turns the unit toward the nearest other unit,
 * registers the escape with the battle context and switches to the Back animation. The back action
 * then loads an effect, moves the unit at half speed and fades the sprite. After effectDuration
 * seconds the unit is destroyed.
 */
using UnityEngine;

public class RunAwayAI : UnitAI {
    public float effectDuration = 1;

    private float _startTime;
    private SpriteRenderer _sprite;

    public RunAwayAI() {
    }

    protected override void OnStart() {
        base.OnStart();

        AddAction("idle", new UnitActionHandler(OnFrameIdle));
        AddAction("back", new UnitActionHandler(OnStartBack, OnFrameBack, UnitActionHandler.DoNothing));
    }

    private void OnFrameIdle() {
        unit.helper.LookAtNearestOther();
        battleContext.EscapeUnit(unit);
        unit.helper.SetAnimatorState(UnitAnimatorState.Back);
    }

    private void OnStartBack(AnimatorStateInfo info) {
        unit.effect.LoadRunAwayEffect();
        _startTime = Time.time;
        _sprite = unit.spriteRenderer;
    }

    private void OnFrameBack() {
        var elapsed = Time.time - _startTime;
        if (elapsed > effectDuration) {
            unit.helper.DestroyUnit();
            return;
        }
        // Moves opposite to the sign of localScale.x, at half the unit's speed. A positive scale
        // moves left.
        var xSign = Mathf.Sign(-transform.localScale.x);
        rigidbody2D.velocity = new Vector2(xSign * unitContext.parameter.speed / 2, 0);

        // 徐々にアルファを0にして消えるように見せる
        var alpha = Mathf.Lerp(1, 0, elapsed / effectDuration);
        _sprite.color = new Color(1, 1, 1, alpha);
    }
}
