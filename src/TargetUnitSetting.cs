/*
 * Serializable target-mark prefab and a flag that turns the mark on, which defaults to on.
 */
using UnityEngine;

[System.Serializable]
public class TargetUnitSetting
{
    public GameObject targetMarkPrefab;
    public bool enable = true;
}
