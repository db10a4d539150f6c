/*
 * Links a unit object with a collection detail model for other scripts.
 */
using UnityEngine;

public class BookBaseController : MonoBehaviour {

	public GameObject unit;

	public CollectionDetailModel model;
}
