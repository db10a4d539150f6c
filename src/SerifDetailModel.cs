/*
 * One line of a scene: the serif text, speaker, order, goto and id, font size and color, sound
 * names and background. Each of the five character slots, left, left behind, middle, right and
 * right behind, has an image, a face image, an action and a status.
 */
using UnityEngine;

public class SerifDetailModel : ScriptableObject
{
	public string backgroundImg;
	public string bgm;
	public int charaLeftAction;
	public int charaLeftBehindAction;
	public string charaLeftBehindFaceImg;
	public string charaLeftBehindImg;
	public int charaLeftBehindStatus;
	public string charaLeftFaceImg;
	public string charaLeftImg;
	public int charaLeftStatus;
	public int charaMiddleAction;
	public string charaMiddleFaceImg;
	public string charaMiddleImg;
	public int charaMiddleStatus;
	public int charaRightAction;
	public int charaRightBehindAction;
	public string charaRightBehindFaceImg;
	public string charaRightBehindImg;
	public int charaRightBehindStatus;
	public string charaRightFaceImg;
	public string charaRightImg;
	public int charaRightStatus;
	public string color;
	public int effectPosition;
	public int fontSize;
	public string se;
	public string serif;
	public int serifGoto;
	public int serifId;
	public int serifOrder;
	public string speaker;
	public int totalEffect;
	public string voice;
}
