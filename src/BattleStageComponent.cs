/*
 * Holds a panel's normal and fever variants for the fever switch.
 */
using UnityEngine;

public class BattleStageComponent : MonoBehaviour {

	public GameObject normal;
	public GameObject fever;

}
