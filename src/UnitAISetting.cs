/*
 * Holds per-unit AI tuning. Serializable lets Unity store it in a prefab's component, where the
 * defaults below apply until they are changed.
 */
using System;

/// <summary>
/// ユニットごとのAI設定(プレハブで設定、サーバーの値で上書きされる)
/// </summary>
[Serializable]
public class UnitAISetting
{
	public float skillRecoveryTimeMin = 5f;//スキル回復時間の下限
	public float skillRecoveryTimeMax = 10f;//スキル回復時間の上限
	public float ultraSkillUsePower = 1f;//必殺技に必要なパワー(0～1)
	public float enemySuperArmorAccessionStartTime;//コンボ開始からスーパーアーマーが加算され始めるまでの時間
	public float enemySuperArmorAccessionValuePerSecond;//1秒あたりのスーパーアーマー加算量
}
