/*
 * Drives a UISlider as a stepped progress bar that tweens between 0 and 1 with iTween.
 * internalCount holds how many steps are filled; each step colours the foreground from colorList,
 * clamped to the list's ends. upProgress and downProgress start tweens, and tweenFinishCallBack,
 * reached by name through iTween's message callbacks, restores a full bar after a step down and
 * then raises progressFinished. Awake expects "Foreground" and "Background" children.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class ProgressbarController : MonoBehaviour {

	public Color[] colorList;
	public System.Action progressFinished;
	UISprite foreground;
	UISprite background;
	UISlider uiSlider;
	int internalCount = 0;
	public float slideSpeed = 0.5f;
	bool fillUp = false;

	public void setColorList(Color[] list)
	{
		colorList = list;
	}

	// Use this for initialization
	void Awake () {
		foreground = transform.FindChild("Foreground").GetComponent<UISprite>();
		background = transform.FindChild("Background").GetComponent<UISprite>();
		uiSlider = gameObject.GetComponent<UISlider>();
		reset();
	}

	public void reset()
	{
		internalCount = 0;
		uiSlider.value = 0;
	}

	public void upProgress()
	{
		// The colour comes from the count before the increment: from 0 the first step uses
		// colorList[0], and counts past the list reuse the last colour.
		int colorIndex = modifyColorIndexIfBelowOrAvobe(internalCount);
		startTweenEffect(colorIndex, 0, 1);
		internalCount++;
	}

	public void downProgress()
	{
		// At zero the bar is forced empty, and no tween or progressFinished call follows.
		if(internalCount <= 0)
		{
			uiSlider.value = 0;
			return;
		}
		// A step down empties the bar with the colour of the step being removed. From a count of 2
		// it tweens with colorList[1], the count becomes 1 and fillUp is set.
		int colorIndex = modifyColorIndexIfBelowOrAvobe(internalCount-1);
		startTweenEffect(colorIndex, 1, 0);
		internalCount--;

		if(internalCount > 0)
			fillUp = true;
	}

	int modifyColorIndexIfBelowOrAvobe(int requestIndex)
	{
		// Clamps into the list: with 3 colours, 5 becomes 2 and -1 becomes 0.
		if(requestIndex > colorList.Length-1)
		{
			int returnValue = colorList.Length-1;
			return returnValue;
		}
		else if(requestIndex < 0)
		{
			int returnValue = 0;
			return returnValue;
		}
		return requestIndex;
	}

	void startTweenEffect(int colorIndex, float progressFrom, float frogressTo)
	{
		foreground.color = colorList[colorIndex];
		// slideSpeed is the tween time in seconds; the callback names are looked up by message, so
		// renaming those methods breaks the bar.
		iTween.ValueTo(gameObject, iTween.Hash("from",progressFrom,"to",frogressTo,"time",slideSpeed,"easetype",iTween.EaseType.easeOutCubic, "onupdate","tweenUpdateCallBack", "oncomplete", "tweenFinishCallBack"));
	}

	void tweenUpdateCallBack(float val)
	{
		uiSlider.value = val;
	}

	void tweenFinishCallBack()
	{
		//一つ上げて終了
		if(fillUp)
		{
			// After a step down, the bar shows the step below as full. Continuing the example, the
			// colour becomes colorList[0] and the value 1.
			fillUp = false;
			int colorIndex = modifyColorIndexIfBelowOrAvobe(internalCount-1);
			foreground.color = colorList[colorIndex];
			uiSlider.value = 1;
		}

		if(progressFinished != null )
		{
			progressFinished();
		}
	}


}
