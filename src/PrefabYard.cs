/*
 * On Awake, deactivates each direct child of this object, so instances kept under it stay inactive
 * until other code activates them.
 */
using UnityEngine;

/// <summary>
/// UnitPrefabをしまうやま
/// </summary>
public class PrefabYard : MonoBehaviour {

	private void Awake() {
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}
}
