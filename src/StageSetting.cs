/*
 * Serializable stage settings nested in BattlePageSetting: a loop flag and the physics material
 * for the ground.
 */
using UnityEngine;

public partial class BattlePageSetting
{
    [System.Serializable]
    public class StageSetting
    {
        public bool roopInNormal;//ノーマルにいる時にも周回ステージに移動する

        public PhysicsMaterial2D normalGroundPhysicMaterial;
    }
}
