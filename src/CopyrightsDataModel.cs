/*
 * Three string arrays named contents, list and transform.
 */
using UnityEngine;

public class CopyrightsDataModel : ScriptableObject
{
	public string[] contents;
	public string[] list;
	public string[] transform;
}
