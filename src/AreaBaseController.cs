/*
 * Holds an area map data model on a Unity component for other scripts to read.
 */
using UnityEngine;

public class AreaBaseController : MonoBehaviour {

	public AreaMapDataModel Data;
}
