/*
 * Finds an EvolutionEffectPageController in the scene and, if one exists, asks it to stop its
 * evolve effect.
 */
using UnityEngine;

/// <summary>
/// 管理出击画面的动画.
/// </summary>
public class EffectAnimationController : MonoBehaviour {
    public void StopEvolveAnimation() {
        var controller = FindObjectOfType<EvolutionEffectPageController >();
        if (controller != null) {
            controller.StopEvolveEffect();
        }
    }
}
