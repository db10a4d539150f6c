/*
 * Shows the target mark on its unit while the unit is targeted, replaying the child tweens when
 * the mark appears. A mark set while in the other world stays hidden and is remembered in
 * _showWithTweens, so the tweens play on return. The world-move handlers are attached only between
 * OnSetTarget and OnUnsetTarget.
 */
using UnityEngine;

public class TargetMarkEffect : UnitBaseBehaviour
{
    public InvisibleUIWidget root;

    UITweener[] _tweens;
    bool _showWithTweens;

    protected override void OnInit()
    {
        unitContext.OnSetTarget += OnSetTarget;
        unitContext.OnUnsetTarget += OnUnsetTarget;

        // Without the include-inactive flag, only tweens on active children are collected.
        _tweens = gameObject.GetComponentsInChildren<UITweener>();
    }

    void ShowWithTweens()
    {
        root.Visible();
        foreach (var tween in _tweens)
        {
            tween.enabled = true;
            tween.Reset();
            tween.Play();
        }
        // Cleared so that a later return from the other world does a plain show instead of
        // replaying the tweens.
        _showWithTweens = false;
    }

    void Show()
    {
        root.Visible();
    }

    void Hide()
    {
        root.Invisible();
        _showWithTweens = false;
    }

    void OnSetTarget()
    {
        if (context.inAnotherWorld)
        {
            _showWithTweens = true;
        }
        else
        {
            ShowWithTweens();
        }
        context.OnMoveAnotherWorld += OnMoveAnotherWorld;
        context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
    }

    void OnUnsetTarget()
    {
        Hide();
        context.OnMoveAnotherWorld -= OnMoveAnotherWorld;
        context.OnComeBackAnoterWorld -= OnComeBackAnoterWorld;
    }

    void OnMoveAnotherWorld()
    {
        Hide();
    }

    void OnComeBackAnoterWorld()
    {
        if (_showWithTweens)
        {
            ShowWithTweens();
        }
        else
        {
            Show();
        }
    }
}
