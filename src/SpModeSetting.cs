/*
 * Serializable distance and velocity values for SP mode, nested in BattlePageSetting.
 */
using UnityEngine;

public partial class BattlePageSetting
{
    [System.Serializable]
    public class SpModeSetting
    {
        public float SpModePatrolVelocity = 3f;
        public float SpModeDisConversion = 1f;
        public float SpModeSpawnDis = 6f;
        public int SpModeFriendDefaultMaxDistance = 10;
        public int SpModeEnemyWaitDistanceWhenLoop = 5;
    }
}
