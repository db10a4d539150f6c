/*
 * Activates this object and deactivates each of its direct children, so the children stay off
 * until something enables them.
 */
using UnityEngine;

/// <summary>
/// ユニットのSEローダーをまとめる子オブジェクト
/// </summary>
public class UnitSound : MonoBehaviour
{
	/// <summary>
	/// SEローダーは有効化で鳴るので、プレハブでは非アクティブにしておく
	/// </summary>
	public void PrepareApply()
	{
		gameObject.SetActive(true);
		foreach (Transform child in transform)
		{
			// Only direct children are switched off; deeper objects keep their own active flags.
			child.gameObject.SetActive(false);
		}
	}
}
