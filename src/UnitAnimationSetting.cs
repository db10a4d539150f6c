/*
 * Per-unit presentation settings, serializable for prefabs. With the default fractions, a
 * vanishing unit stays opaque for the first 20% of the effect and fades over the next 60%.
 */
using System;

/// <summary>
/// ユニットごとの演出設定
/// </summary>
[Serializable]
public class UnitAnimationSetting
{
	public bool useDieAnimation;//die モーションを使うか
	public bool useUltraSkillAnimation = true;//必殺技カットインを使うか
	public float cutinDuration = 1.5f;//カットインの時間
	public float breakMotionDuration = 1f;//ブレイク時の揺れの時間
	public float alphaStartFraction = 0.2f;//消滅エフェクトのこの割合から透明になり始める
	public float alphaEndFraction = 0.8f;//消滅エフェクトのこの割合で完全に透明になる
}
