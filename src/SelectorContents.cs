/*
 * Looks up the SelectorPanel of the assigned ScrollPanel once at Start, and only when one is
 * assigned.
 */
using UnityEngine;

public class SelectorContents : MonoBehaviour {

	public GameObject ScrollPanel;
	SelectorPanel selector;
	// Use this for initialization
	void Start () {
		if(ScrollPanel != null)
			selector = ScrollPanel.GetComponent<SelectorPanel>();
	}
	
	void OnPress(bool pressed)
	{
	}
}
