/*
 * Groups position transforms for players, two friend sets and enemies.
 */
using UnityEngine;

public class SpModePosition : MonoBehaviour {

	public Transform[] playersPosition;
	
	public Transform[] friendPosition1;
	public Transform[] friendPosition2;
	
	public Transform[] enemiesPosition;   

}
