/*
 * One loading tip with title text, description text and an image name.
 */
using UnityEngine;

public class LoadingTipsModel : ScriptableObject
{
	public string descriptionText;
	public string imageName;
	public string titleText;
}
