/*
 * Sets the boss's left, body and right parts as the unit of each UnitRange under the matching
 * collider object, inactive ones included. The boss setter has to be called before Start, which
 * reads it.
 */
using UnityEngine;

public class BossCollider : MonoBehaviour {
	public GameObject leftPartCollider;
	public GameObject bodyPartCollider;
	public GameObject rightPartCollider;

	BattleBoss _boss;

	public BattleBoss boss {
		set {
			this._boss = value;
		}
	}

	void Start() {
		foreach (var trigger in this.leftPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			trigger.unit = this._boss.leftPart;
		}
		foreach (var trigger in this.bodyPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			trigger.unit = this._boss.bodyPart;
		}
		foreach (var trigger in this.rightPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			trigger.unit = this._boss.rightPart;
		}
	}
}
