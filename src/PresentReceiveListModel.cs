/*
 * Wraps the array of received presents in one ScriptableObject.
 */
using UnityEngine;

public class PresentReceiveListModel : ScriptableObject
{
	public PresentReceiveModel[] receivedPresentList;
}
