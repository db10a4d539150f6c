/*
 * Serializable field-effect settings nested in BattlePageSetting: the ice material, one effect
 * prefab per field type, and damage timing and resistance factors for the poison and lava fields.
 */
using UnityEngine;

public partial class BattlePageSetting
{
    [System.Serializable]
    public class FieldSetting
    {
        public PhysicsMaterial2D icePhysicMaterial;

        public GameObject iceEffect;
        public GameObject poisonEffect;
        public GameObject windEffect;
        public GameObject lavaEffect;
        public GameObject holyLightEffect;
        public GameObject gravityForceEffect;

        public float poisonDamageGap = 3f;
        /// <summary>
        /// The defaults fall as resistance rises (0.8, 0.5, 0.2), so a stronger resistance gives a
        /// smaller factor.
        /// </summary>
        [Range(0f, 1f)] public float poisonWeakResistanceFactor = 0.8f;
        [Range(0f, 1f)] public float poisonMiddleResistanceFactor = 0.5f;
        [Range(0f, 1f)] public float poisonStrongResistanceFactor = 0.2f;

        public float lavaDamageGap = 3f;
    }
}
