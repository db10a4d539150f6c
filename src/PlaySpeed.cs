/*
 * speed is read only in OnEnable, so later edits apply on the next enable, and disabling always
 * restores 1.
 */
using UnityEngine;

/// <summary>
/// 有効な間、ユニットのアニメーション再生速度を speed にする
/// </summary>
[RequireComponent(typeof(Animator))]
public class PlaySpeed : MonoBehaviour
{
	public float speed = 1f;

	void OnEnable()
	{
		GetComponent<Animator>().speed = speed;
	}

	void OnDisable()
	{
		GetComponent<Animator>().speed = 1f;
	}
}
